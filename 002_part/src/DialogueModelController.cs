/*
 * Stages the two character models of a dialogue line in front of a right and a left camera and
 * animates the speaker talking. Initialize registers each child's Animator by object name and
 * hides it. ActivateModels then places the speaker and listener at the pivots for the line's
 * speaker side, hiding whatever was shown there before. PlayAnim starts a timed Talk coroutine on
 * the speaker chosen by the latest ActivateModels call, with a duration estimated from the text
 * length.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogueModelController : MonoBehaviour
{
    public Camera camRight;
    public Camera camLeft;

    public Transform pivotRight;
    public Transform pivotLeft;

    /// <summary>
    /// Keyed by the Animator's object name, so each child needs an Animator and a unique name for
    /// Initialize to register it.
    /// </summary>
    Dictionary<string, Animator> models = new Dictionary<string, Animator>();

    Coroutine talkRotine;

    /// <summary>
    /// Timing estimates used by PlayAnim: words in a default sentence, characters per word and
    /// seconds per word.
    /// </summary>
    float averageSentenceLength = 15;
    float averageWordSize = 5.1f;
    float timePerWord = 0.25f;

    Animator speakerAnim;
    Animator talkingAnim;
    Animator currentRightAnim;
    Animator currentLeftAnim;

    public void Initialize()
    {
        models.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            Animator anim = transform.GetChild(i).GetComponent<Animator>();
            models.Add(anim.name, anim);
            anim.gameObject.SetActive(false);
        }
    }

    public void ActivateModels(DialogueLine line)
    {
        // A right-side speaker is placed at the right pivot and the listener at the left;
        // otherwise the two swap sides. Names missing from the dictionary are skipped, which
        // leaves the previous model on that side.
        if (line.speaker == DialogueSpeaker.Right)
        {
            if (models.ContainsKey(line.speakerModel))
            {
                speakerAnim = models[line.speakerModel];
                SetRightModel(models[line.speakerModel]);
            }
            if (models.ContainsKey(line.listenerModel))
            {
                SetLeftModel(models[line.listenerModel]);
            }
        }
        else
        {
            if (models.ContainsKey(line.listenerModel))
            {
                SetRightModel(models[line.listenerModel]);
            }
            if (models.ContainsKey(line.speakerModel))
            {
                speakerAnim = models[line.speakerModel];
                SetLeftModel(models[line.speakerModel]);
            }
        }
    }

    void SetRightModel(Animator anim)
    {
        if (currentRightAnim)
        {
            currentRightAnim.gameObject.SetActive(false);
        }
        currentRightAnim = anim;
        currentRightAnim.transform.position = pivotRight.position;
        currentRightAnim.transform.rotation = pivotRight.rotation;
        currentRightAnim.gameObject.SetActive(true);
    }

    void SetLeftModel(Animator anim)
    {
        // The old left model is not hidden when it is also the current right model, so a model
        // that SetRightModel has just moved to the right stays visible.
        if (currentLeftAnim && currentLeftAnim != currentRightAnim)
        {
            currentLeftAnim.gameObject.SetActive(false);
        }
        currentLeftAnim = anim;
        currentLeftAnim.transform.position = pivotLeft.position;
        currentLeftAnim.transform.rotation = pivotLeft.rotation;
        currentLeftAnim.gameObject.SetActive(true);


    }

    public void ActivateCameras()
    {
        camRight.enabled = camLeft.enabled = true;
    }
    public void DeactivateCameras()
    {
        camRight.enabled = camLeft.enabled = false;
    }

    public void PlayAnim(DialogueLine line)
    {
        // With no line, a generic talk of 0.25 × 15 = 3.75 seconds starts, but only if no talk is
        // already running.
        if (line == null)
        {
            if (talkRotine == null)
            {
                talkRotine = StartCoroutine(Talk(timePerWord * averageSentenceLength));
            }
        }
        else
        {
            // A new line cuts the running talk short and clears Talking on the animator that talk
            // was driving.
            if (talkRotine != null)
            {
                StopCoroutine(talkRotine);
                if (talkingAnim) talkingAnim.SetBool("Talking", false);
            }
            // Duration scales with character count. For example, a 51-character text gives 0.25 ×
            // 51 / 5.1 = 2.5 seconds.
            talkRotine = StartCoroutine(Talk(timePerWord * line.text.Length / averageWordSize));
        }

    }

    /// <summary>
    /// Assumes a speaker was set by ActivateModels; a stopped run's Talking is reset by PlayAnim.
    /// </summary>
    IEnumerator Talk(float duration)
    {
        // The animator is captured here, so a later ActivateModels that changes the speaker does
        // not change which animator gets reset.
        talkingAnim = speakerAnim;
        talkingAnim.SetBool("Talking", true);
        yield return new WaitForSeconds(duration);
        talkingAnim.SetBool("Talking", false);
        // Clearing the handle lets the next null-line PlayAnim start a fresh talk.
        talkRotine = null;
    }

    void OnDrawGizmos()
    {
        // Red marks the right pivot and blue the left, each with a line to its camera when one is
        // set.
        Gizmos.color = Color.red;
        if (pivotRight)
        {
            Gizmos.DrawSphere(pivotRight.position, 0.1f);
            if (camRight)
            {
                Gizmos.DrawLine(pivotRight.position, camRight.transform.position);
            }
        }
        Gizmos.color = Color.blue;
        if (pivotLeft)
        {
            Gizmos.DrawSphere(pivotLeft.position, 0.1f);
            if (camLeft)
            {
                Gizmos.DrawLine(pivotLeft.position, camLeft.transform.position);
            }
        }
    }
}
