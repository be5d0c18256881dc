/*
 * Serializable single dialogue line: speaker, model, expression and gesture fields for the speaker
 * and listener, text, transition, timing and audio IDs. It has a copy constructor and Set, which
 * copy the same subset of fields.
 */
using UnityEngine;

[System.Serializable]
public class DialogueLine
{
    public DialogueSpeaker speaker;
    [Header("Speaker character")]
    public string speakerModel;
    public string sExpression;
    public string sGesture;
    [Header("Listenser character")]
    public string listenerModel;
    public string lExpression;
    public string lGesture;
    public string knowledgeToAdd;
    public EventTransitionType transitionType = EventTransitionType.WaitForInput;
    public float delayDuration = Constants.DIALOGUE_DEFAULT_DELAY;
    [TextArea]
    public string text;
    public bool useScreenShake;
    public string audioEventID;
    public string voiceOverID;
    public bool dynamicVoiceOver;

    /// <summary>
    /// These three hidden fields are copied neither by the copy constructor nor by Set.
    /// </summary>
    [HideInInspector]
    public bool isFinal;
    [HideInInspector]
    public string knowledgeID;
    [HideInInspector]
    public string termID;

    public DialogueLine()
    {
        transitionType = EventTransitionType.WaitForInput;
    }

    /// <summary>
    /// All other fields keep their initializer defaults, so the transition stays WaitForInput and
    /// the delay stays at the default constant.
    /// </summary>
    public DialogueLine(string text)
    {
        this.text = text;
    }

    /// <summary>
    /// Copies values and string references. voiceOverID, delayDuration and the hidden fields keep
    /// their defaults in the new line.
    /// </summary>
    public DialogueLine(DialogueLine line)
    {
        speaker = line.speaker;
        text = line.text;
        transitionType = line.transitionType;

        speakerModel = line.speakerModel;
        sExpression = line.sExpression;
        sGesture = line.sGesture;
        listenerModel = line.listenerModel;
        lExpression = line.lExpression;
        lGesture = line.lGesture;
        knowledgeToAdd = line.knowledgeToAdd;
        useScreenShake = line.useScreenShake;
        audioEventID = line.audioEventID;
        dynamicVoiceOver = line.dynamicVoiceOver;
    }

    /// <summary>
    /// Overwrites this line in place with the same fields the copy constructor takes and leaves the
    /// rest unchanged, so every holder of this object sees the new content.
    /// </summary>
    public void Set(DialogueLine line)
    {
        speaker = line.speaker;
        text = line.text;
        transitionType = line.transitionType;

        speakerModel = line.speakerModel;
        sExpression = line.sExpression;
        sGesture = line.sGesture;
        listenerModel = line.listenerModel;
        lExpression = line.lExpression;
        lGesture = line.lGesture;
        knowledgeToAdd = line.knowledgeToAdd;
        useScreenShake = line.useScreenShake;
        audioEventID = line.audioEventID;
        dynamicVoiceOver = line.dynamicVoiceOver;
    }
}
