/*
 * End-of-demo panel that hides its three buttons on every Show and reveals them three seconds
 * later according to GameManager.DemoType. The demo-end button is for CONVENTION builds, and the
 * exit and reset buttons are for ONLINE builds. OnClick runs GameManager.LoadNextLevel, captured
 * in AssignReferences, then hides the panel, and OnQuit closes the application.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UI_DemoEndPanel : BasePanel
{
    [SerializeField] protected GameObject demoEndButton;
    [SerializeField] protected GameObject exitButton;
    [SerializeField] protected GameObject resetButton;
    protected UnityAction resetGame;

    public override void Show()
    {
        base.Show();
        if (demoEndButton)
        {
            demoEndButton.SetActive(false);
        }

        if(exitButton)
        {
            exitButton.SetActive(false);
        }
        if (resetButton)
        {
            resetButton.SetActive(false);
        }
        StartCoroutine(ActivateButtonAfterDelay());
        
    }

    public override void AssignReferences(GameManager gm, UIManager uiManager)
    {
        base.AssignReferences(gm, uiManager);
        resetGame = gm.LoadNextLevel;
    }

    IEnumerator ActivateButtonAfterDelay()
    {
        // WaitForSeconds counts scaled time, so this delay stretches or stalls with
        // Time.timeScale.
        yield return new WaitForSeconds(3f);
        if (demoEndButton)
        {
            demoEndButton.SetActive(GameManager.DemoType == DemoType.CONVENTION);
        }

        if (exitButton)
        {
            exitButton.SetActive(GameManager.DemoType == DemoType.ONLINE);
        }

        if(resetButton)
        {
            resetButton.SetActive(GameManager.DemoType == DemoType.ONLINE);
        }
    }

    public void OnClick()
    {
        resetGame();
        Hide();
    }

    public void OnQuit()
    {
        Application.Quit();
    }
}
