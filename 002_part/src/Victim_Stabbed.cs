/*
 * On each left click, waits 0.51 seconds and then fires the BeStabbed animator trigger and plays
 * the assigned particles. Each click starts its own delayed coroutine, so rapid clicks fire
 * several times.
 */
using UnityEngine;
using System.Collections;

public class Victim_Stabbed : MonoBehaviour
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
        yield return new WaitForSeconds(0.51f);
        m_Animator.SetTrigger("BeStabbed");
        particles.Play();
    }

    private void LateUpdate()
    {

    }
}
