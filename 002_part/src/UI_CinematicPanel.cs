/*
 * Plays a timed run of localized text lines over background images, then fades to black and
 * reports completion. Show resets the counters and images, fires the music event and starts one
 * UpdateLoop coroutine, replacing any that is running; Hide stops it. The loop advances a line
 * each time the timer passes that line's displayDuration. Between lines the text fades out,
 * UpdateBG may cross-fade to the next image, and after bgTransitionTime the next line's text,
 * position and voice-over are applied and faded in. lineIndex and bgIndex are shared by the loop
 * and its helpers.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;
using I2.Loc;

public class UI_CinematicPanel : BasePanel
{
    [SerializeField]
    protected float cinematicStartDelay = 2f;
    [SerializeField]
    protected float cinematicFadeTime = 2f;
    [SerializeField]
    protected float textTransitionTime = 0.5f;
    [SerializeField]
    protected float bgTransitionTime = 0.5f;
    [SerializeField]
    protected Image blackScreen;
    [SerializeField]
    protected TextMeshProUGUI text;
    [SerializeField]
    protected string musicID;
    [SerializeField]
    protected Image[] bgs = new Image[0];
    /// <summary>
    /// UpdateLoop reads lines[0] before any check, so the array needs at least one entry.
    /// </summary>
    [SerializeField]
    protected Line[] lines = new Line[1];

    protected Action onCinematicCompleted;
    protected Coroutine updateLoop;

    protected float timer;

    protected int lineIndex;
    protected int bgIndex;

    [Serializable]
    public class Line
    {
        public string id;
        public string voID;
        public bool transition;
        public float displayDuration = 1f;
        public float textVerticalPosition = -433f;
    }

    public void Show(Action onCinematicCompleted)
    {
        Show();
        this.onCinematicCompleted = onCinematicCompleted;
        timer = lineIndex = bgIndex = 0;
        ResetImages();

        MasterAudio.FireCustomEvent(musicID, rect, true);

        if (updateLoop != null)
            StopCoroutine(updateLoop);

        updateLoop = StartCoroutine(UpdateLoop());
    }

    public override void Hide()
    {
        if (updateLoop != null)
            StopCoroutine(updateLoop);

        base.Hide();
    }

    protected void ResetImages()
    {
        // Text starts invisible so the first fade to 1 brings it in; backgrounds are restored to
        // full opacity and hidden so earlier cross-fades don't carry over.
        text.canvasRenderer.SetAlpha(0f);

        for (int i = 0; i < bgs.Length; i++)
        {
            bgs[i].color = Color.white;
            bgs[i].canvasRenderer.SetAlpha(1f);
            bgs[i].gameObject.SetActive(false);
        }
    }

    IEnumerator UpdateLoop()
    {
        yield return new WaitForSecondsRealtime(cinematicStartDelay);

        blackScreen.CrossFadeAlpha(0, cinematicFadeTime, true);

        bgs[bgIndex].gameObject.SetActive(true);

        UpdateText();
        UpdateTextAlpha(false);

        while (true)
        {
            yield return null;

            timer += Time.deltaTime;

            // Example: displayDuration 3 and bgTransitionTime 0.5 give about 3 seconds of frame
            // time, then a 0.5 s realtime wait before the next line appears, during which timer
            // stays 0.
            if (timer >= lines[lineIndex].displayDuration)
            {
                timer = 0f;

                lineIndex++;

                // After the last line the screen fades to black and images reset; the callback
                // runs and the panel hides a second later only when a callback was given.
                if (lineIndex >= lines.Length)
                {
                    blackScreen.CrossFadeAlpha(1f, cinematicFadeTime, true);
                    yield return new WaitForSecondsRealtime(cinematicStartDelay);
                    ResetImages();
                    if (onCinematicCompleted != null)
                    {
                        onCinematicCompleted();
                        yield return new WaitForSecondsRealtime(1f);
                        Hide();
                    }
                    yield break;
                }

                UpdateTextAlpha(true);
                UpdateBG();

                yield return new WaitForSecondsRealtime(bgTransitionTime);

                UpdateText();
                UpdateTextAlpha(false);
            }
        }
    }

    private void UpdateText()
    {
        text.text = LocalizationManager.GetTranslation(lines[lineIndex].id);
        text.rectTransform.anchoredPosition = new Vector2(0f, lines[lineIndex].textVerticalPosition);
        AudioController.PlayVO(lines[lineIndex].voID);
    }

    private void UpdateTextAlpha(bool fadeOut)
    {
        if (fadeOut)
        {
            text.CrossFadeAlpha(0, textTransitionTime, true);
        }
        else
        {
            text.CrossFadeAlpha(1, textTransitionTime, true);
        }
    }

    private void UpdateBG()
    {
        // Only lines flagged transition move to the next background, so bgs needs one image beyond
        // the first for each flagged line.
        if (lines[lineIndex].transition)
        {
            bgs[bgIndex].CrossFadeAlpha(0, bgTransitionTime, true);

            bgIndex++;

            bgs[bgIndex].gameObject.SetActive(true);
        }
    }
}
