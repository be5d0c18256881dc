using UnityEngine;

public class Attacker : MonoBehaviour
{
    private Animator m_Animator;

    private void Start()
    {
        // Only this object is searched for the Animator. Without one, the first click throws. Uses
        // Unity's legacy Input, not Rewired.
        m_Animator = this.gameObject.GetComponent<Animator>();
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // If the user clicked the left mouse button, set the attacker to attack
            m_Animator.SetBool("Attack", true);
        }
    }

    private void LateUpdate()
    {
        // At the end of each frame, make sure the attacker is not still attacking,
        // This means that the attacker will attack at most once per frame
        // depending on when the user clicks the mouse button
        m_Animator.SetBool("Attack", false);
    }
}
