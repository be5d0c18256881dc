/*
 * Plays the credits animation with the cursor hidden, and closes it when the child
 * AnimationFinishedTrigger reports the end or any key is pressed. Both routes reach End, which
 * acts only after skipDuration real-time seconds have passed since the panel was shown. Initialize
 * wires the trigger to End, and AssignReferences caches the scene and cursor controllers and
 * subscribes End to the input controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.SceneManagement;

public class CreditsPanel : BasePanel
{
    [SerializeField] private float skipDuration;
    [SerializeField] private Animator credits;
    private AnimationFinishedTrigger creditsEndTrigger;

    private SceneController sc;
    private CursorController cc;

    private Coroutine skipCoroutine;
    private bool allowSkipping = false;

    public override void Initialize()
    {
        base.Initialize();

        creditsEndTrigger = GetComponentInChildren<AnimationFinishedTrigger>();
        creditsEndTrigger.onAnimationFinishedEvent = new UnityAction(End);
    }

    public override void AssignReferences(GameManager gm, UIManager ui)
    {
        base.AssignReferences(gm, ui);

        sc = gm.sceneController;
        cc = gm.cursorController;

        gm.inputController.onAnyKeyPress += End;

    }

    public override void Show()
    {
        base.Show();

        if (credits)
            credits.Play("Credits");

        cc.Hide();

        // Because the delay restarts on every Show, with skipDuration 2 both key presses and the
        // animation end are ignored until 2 real seconds after the latest Show.
        if (skipCoroutine != null)
            StopCoroutine(skipCoroutine);
        skipCoroutine = StartCoroutine(WaitBeforeSkipping());
    }

    public override void Hide()
    {
        if (credits)
            credits.Play("Idle");

        base.Hide();
    }

    public void End()
    {
        if (!allowSkipping)
            return;

        if (!IsVisible())
            return;

        // Calls BasePanel.Hide directly, so the override that puts the animator back into Idle is
        // not run on this path.
        base.Hide();
        cc.Show();
    }

    IEnumerator WaitBeforeSkipping()
    {
        allowSkipping = false;

        yield return new WaitForSecondsRealtime(skipDuration);

        allowSkipping = true;
    }
}
