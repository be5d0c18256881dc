/*
 * On each left click, waits 1.55 seconds and then fires the BeAttacked animator trigger and plays
 * the assigned particles. Rapid clicks start separate coroutines, and each one fires once.
 */
using UnityEngine;
using System.Collections;

public class Victim : MonoBehaviour
{
    private Animator m_Animator;
    public ParticleSystem particles;

    private void Start()
    {
        m_Animator = this.gameObject.GetComponent<Animator>();
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            StartCoroutine(waitToBeAttacked());
        }
    }

    IEnumerator waitToBeAttacked()
    {
        yield return new WaitForSeconds(1.55f);
        m_Animator.SetTrigger("BeAttacked");
        particles.Play();
    }

    private void LateUpdate()
    {
        
    }
}
