/*
 * Shows one of two messages, the contradiction text or the conflict text, for displayDuration
 * seconds, then hides itself and runs a stored callback. Show(bool, action) makes exactly one of
 * the two texts active and keeps the callback. The overridden Show resets and starts the timer.
 * Update adds scaled frame time while init is set and hides the panel once the timer reaches
 * displayDuration. Hide stops the timer, then invokes and clears the callback so it runs once.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Events;

public class ContradictionPanel : BasePanel
{
    [SerializeField] private float displayDuration = 3;
    [SerializeField] private GameObject contradictionText;
    [SerializeField] private GameObject conflictText;
    private bool timerActive = false;
    private float timer = 0;
    private UnityAction postAction;

    public void Show(bool isContradiction, UnityAction postAction)
    {
        contradictionText.SetActive(isContradiction);
        conflictText.SetActive(!isContradiction);
        this.postAction = postAction;
        Show();
    }

    public override void Show()
    {
        base.Show();

        timer = 0;
        timerActive = true;
    }

    public override void Hide()
    {
        base.Hide();

        timerActive = false;
        
        if(postAction != null)
        {
            postAction();
            postAction = null;
        }
    }

    void Update()
    {
        if (!init) return;

        if (timerActive)
            timer += Time.deltaTime;

        if (timer >= displayDuration)
        {
            Hide();
        }
    } 
}
