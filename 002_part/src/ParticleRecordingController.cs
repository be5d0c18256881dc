/*
 * Sets a ParticleSystem to the time t each frame: it re-simulates from a restart up to t when t
 * differs, and otherwise pauses.
 */
using UnityEngine;

public class ParticleRecordingController : MonoBehaviour
{
    private ParticleSystem particle;
    public float t;

    private void Awake()
    {
        particle = GetComponent<ParticleSystem>();
    }


    private void Update()
    {
        if(t != particle.time)
        particle.Simulate(t, true);
        else 
        {
            particle.Pause();
        }
    }
}
