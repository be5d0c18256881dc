/*
 * Keeps one audio listener object alive across scene loads and moves it each frame to the position
 * of a chosen target. Any later copy destroys itself in Awake.
 */
using UnityEngine;

public class AudioListenerController : MonoBehaviour
{
    private static AudioListenerController instance = null;

    private AudioListener audioListener;

    private Transform target;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            if (audioListener == null)
            {
                audioListener = GetComponent<AudioListener>();
            }
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(gameObject);
    }

    /// <summary>
    /// Only the position is followed in LateUpdate; the listener is not reparented.
    /// </summary>
    public void SetAudioListenerParent(Transform target)
    {
        this.target = target;
    }

    void LateUpdate()
    {
        if (target)
        {
            transform.position = target.position;
        }
    }
}
