/*
 * Activates one assigned object once, either when Enable is called or, with anyKeyActivated set,
 * on the first frame any key is held. The flag makes every later call do nothing.
 */
using UnityEngine;

public class SimpleEnabler : MonoBehaviour
{
    [SerializeField] GameObject objToEnable;
    public bool anyKeyActivated;

    bool _enabled;


    public void Enable()
    {
        if (_enabled) return;
        objToEnable.SetActive(true);
        _enabled = true;
    }


    void Update()
    {
        if (anyKeyActivated && Input.anyKey)
        {
            Enable();
        }
    }
}
