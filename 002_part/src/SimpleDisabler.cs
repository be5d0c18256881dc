/*
 * Deactivates one assigned object once, either when Disable is called or, with anyKeyActivated
 * set, on the first frame any key is held. The flag makes every later call do nothing.
 */
using UnityEngine;

public class SimpleDisabler : MonoBehaviour
{
    [SerializeField] GameObject objToDisable;
    public bool anyKeyActivated;

    bool disabled;

    public void Disable()
    {
        if (disabled) return;
        objToDisable.SetActive(false);
        disabled = true;
    }


    void Update()
    {
        if (anyKeyActivated && Input.anyKey)
        {
            Disable();
        }
    }
}
