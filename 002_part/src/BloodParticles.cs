using UnityEngine;

public class BloodParticles : MonoBehaviour {

    public ParticleSystem particles;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Plays on every left click, regardless of any animation state.
        if (Input.GetMouseButtonDown(0))
        {
            particles.Play();
        }
    }
}
