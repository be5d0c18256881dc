/*
 * Drives game audio from the timeline. Initialize stores the timeline and interrogation
 * controllers and initializes each TimeBasedAudio entry, and Update does nothing until then. Each
 * frame Update raises a mixer fade parameter while timeline time moves and lowers it while time
 * stands still. It also fires configured sound events as time reaches them, gated by
 * VerifySoundEventTrigger against the current dialogue actor and triggered contradictions. The
 * other methods fire MasterAudio events for timeline actions and testimony music, blend mixer
 * snapshots, set mixer parameters and control the VoiceOver playlist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Chronos;
using UnityEngine.Audio;
using DarkTonic.MasterAudio;
using I2.Loc;

public class AudioController : MonoBehaviour
{
    public AudioMixer masterAudioMixer;

    public TimeBasedAudio[] timeBasedComponents;
    /// <summary>
    /// Searched by characterId in ActivateTestimonyMusic; all entries sharing a character fire
    /// together.
    /// </summary>
    public MusicEvent[] musicEvents;
    public SoundEvent[] soundEvents;

    public AudioMixerSnapshot introSnapshot;
    public AudioMixerSnapshot gameplaySnapshot;
    public AudioMixerSnapshot outroSnapshot;

    public string timelineInterruptEvent;
    public string timelineResumeEvent;
    public string timelineSnapEvent;
    public string timelineScrubStart;
    public string timelineScrubEnd;

    [Tooltip("From 0 to 1")]
    public string timelineSpeedParameter;
    [Tooltip("From 0 to 1")]
    public string timelineFadeParameter;
    [Tooltip("From 0 to 100")]
    public string timelineTimeParameter;
    [Tooltip("0 when playing and -80 when paused")]
    public string timelineIsPaused;

    public bool debug;

    private TimelineController tc;
    /// <summary>
    /// Set only by Initialize; Update returns at once until then, because tc and ic are assigned
    /// there.
    /// </summary>
    private bool init = false;
    /// <summary>
    /// Timeline time from the previous Update. It is used to tell whether time is moving and to
    /// fire each sound event once as time enters its window.
    /// </summary>
    private float prevCurTime;
    /// <summary>
    /// Kept between 0 and 1. With timelineFadeSpeed 1, it takes one second of moving time to climb
    /// from 0 to 1.
    /// </summary>
    private float timelineFadeVal;
    private float timelineFadeSpeed = 1;
    /// <summary>
    /// Kept so that a new pause state can stop the running fade before starting its own.
    /// </summary>
    private Coroutine timelineIsPausedRoutine;
    /// <summary>
    /// When set, Update returns before touching the fade parameter or the sound events.
    /// </summary>
    [SerializeField]
    private bool suppressEventSounds;

    /// <summary>
    /// Target of the last fired sound event; see Update for its fallback.
    /// </summary>
    private Transform soundEventTarget;
    protected InterrogationController ic;

    [System.Serializable]
    public struct MusicEvent
    {
        public string characterId;
        public string startEventName;
        public string endEventName;
    }

    [System.Serializable]
    public struct ActorContradictionPairs
    {
        public string actorID;
        public string contradictionID;
    }

    [System.Serializable]
    public struct SoundEvent
    {
        public string name;
        public float time;
        public Transform target;
        /// <summary>
        /// A null or empty array makes VerifySoundEventTrigger pass the event every time.
        /// </summary>
        public ActorContradictionPairs[] validActorContradictions;
    }

    public void Initialize(GameManager gm)
    {
        tc = gm.timelineController;
        for (int i = 0; i < timeBasedComponents.Length; i++)
        {
            timeBasedComponents[i].Initialize(gm);
        }
        ic = gm.interrogationController;
        init = true;
    }

    /// <summary>
    /// Each of the three snapshot methods blends over half a second and does nothing when its
    /// snapshot is unassigned.
    /// </summary>
    public void TriggerIntroSnapshot()
    {
        if (introSnapshot)
        {
            introSnapshot.TransitionTo(0.5f);
        }
    }

    public void TriggerGameplaySnapshot()
    {
        if (gameplaySnapshot)
        {
            gameplaySnapshot.TransitionTo(0.5f);
        }
    }

    public void TriggerOutroSnapshot()
    {
        if (outroSnapshot)
        {
            outroSnapshot.TransitionTo(0.5f);
        }
    }

    /// <summary>
    /// Fires the start or end event of every entry whose characterId matches; if nothing matches,
    /// nothing fires.
    /// </summary>
    public void ActivateTestimonyMusic(string characterId, bool activate)
    {
        if (musicEvents == null) { return; }
        for (int i = 0; i < musicEvents.Length; i++)
        {
            if(musicEvents[i].characterId != characterId) { continue; }
            if(activate)
            {
                MasterAudio.FireCustomEvent(musicEvents[i].startEventName, transform,true);
            }
            else
            {
                MasterAudio.FireCustomEvent(musicEvents[i].endEventName, transform,true);
            }
        }
    }

    public void PlayResumeTimeline()
    {
        MasterAudio.FireCustomEvent(timelineResumeEvent, transform,true);
    }

    public void PlayInterruptTimeline()
    {
        MasterAudio.FireCustomEvent(timelineInterruptEvent, transform,true);
    }

    public void PlaySnapTimeline()
    {
        MasterAudio.FireCustomEvent(timelineSnapEvent, transform,true);
    }

    public void PlayScrubStartTimeline()
    {
        MasterAudio.FireCustomEvent(timelineScrubStart, transform,true);
    }

    public void PlayScrubEndTimeline()
    {
        MasterAudio.FireCustomEvent(timelineScrubEnd, transform,true);
    }

    /// <summary>
    /// For French, every occurrence of EN in the ID becomes FR, so an ID such as Intro_EN_01 plays
    /// Intro_FR_01. Other languages use the ID as given.
    /// </summary>
    public static void PlayVO(string voID)
    {
        if(LocalizationManager.CurrentLanguage == "French")
        {
            voID = voID.Replace("EN", "FR");
        }
        MasterAudio.TriggerPlaylistClip("VoiceOver",voID);

    }

    public static void PauseVO()
    {
        MasterAudio.PausePlaylist("VoiceOver");
    }

    public static void UnpauseVO()
    {
        MasterAudio.UnpausePlaylist("VoiceOver");
    }

    public static void StopVO()
    {
        MasterAudio.StopPlaylist("VoiceOver");
    }

    /// <summary>
    /// Takes the absolute value, so a speed of -2 while playing backwards sends 2, the same as
    /// forwards.
    /// </summary>
    public void SetSpeedParam(float speed)
    {
        if (masterAudioMixer)
        {
            masterAudioMixer.SetFloat(timelineSpeedParameter, Mathf.Abs(speed));
        }
    }

    public void SetTimeParam(float time)
    {
        if (masterAudioMixer)
        {
            masterAudioMixer.SetFloat(timelineTimeParameter, time);
        }
    }

    /// <summary>
    /// Fades the pause parameter to -80 when paused or to 0 when playing, over about one second.
    /// Any earlier fade is stopped first so two coroutines never write the value at once.
    /// </summary>
    public void SetTimelineIsPaused(bool paused)
    {
        if (masterAudioMixer)
        {
            if(timelineIsPausedRoutine != null)
            {
                StopCoroutine(timelineIsPausedRoutine);
            }
            timelineIsPausedRoutine = StartCoroutine(FadeParamToTarget(timelineIsPaused, (paused) ? -80 : 0, 1));
        }
    }

    private void SetFadeParam(float fade)
    {
        if (masterAudioMixer)
        {
            masterAudioMixer.SetFloat(timelineFadeParameter, fade);
        }
    }

    /// <summary>
    /// Starts from the mixer's current value of param and lerps toward the target, with t growing
    /// by deltaTime times speed each frame. Once t reaches 1, Lerp returns the target exactly and
    /// the loop ends, so at speed 1 a fade lasts about one second.
    /// </summary>
    IEnumerator FadeParamToTarget(string param, float target, float speed)
    {
        float lerp = 0;
        float val;
        masterAudioMixer.GetFloat(param, out val);
        while (val != target)
        {
            val = Mathf.Lerp(val, target, lerp);
            masterAudioMixer.SetFloat(timelineIsPaused, val);
            lerp += Time.deltaTime * speed;
            yield return null;
        }
    }

    void Update()
    {
        if (!init) { return; }
        if (suppressEventSounds) { return; }
        // Read once per frame, so the fade and the event checks compare against the same time.
        float curTime = tc.GetCurTime();
        if (prevCurTime != curTime)
        {
            // Time moved since the last frame, so the fade rises; at a deltaTime of 0.016 it goes,
            // for example, from 0.5 to 0.516.
            timelineFadeVal = Mathf.Clamp01(timelineFadeVal + Time.deltaTime * timelineFadeSpeed);
        }
        else
        {
            timelineFadeVal = Mathf.Clamp01(timelineFadeVal - Time.deltaTime * timelineFadeSpeed);
        }

        
        SetFadeParam(timelineFadeVal);
        if (prevCurTime != curTime)
        {
            if (soundEvents == null) { return; }
            for (int i = 0; i < soundEvents.Length; i++)
            {
                // An event fires when the current time comes within one frame's deltaTime of its
                // time, not again while it stays there, so a large jump or fast scrub can skip it.
                if (Mathf.Abs(soundEvents[i].time - curTime) < Time.deltaTime && Mathf.Abs(soundEvents[i].time - prevCurTime) >= Time.deltaTime && VerifySoundEventTrigger(soundEvents[i]))
                {
                    // An event with no target falls back to the dialogue actor. If there is no
                    // dialogue actor either, a null transform is passed.
                    soundEventTarget = soundEvents[i].target;
                    if (soundEventTarget == null && ic.dialogueActor != null)
                    {
                        soundEventTarget = ic.dialogueActor.transform;
                    }
                    MasterAudio.FireCustomEvent(soundEvents[i].name, soundEventTarget, true);
                    if (debug)
                    {
                        Debug.Log("Triggering SoundEvent : " + soundEvents[i].name + ": Cur time is " + curTime);
                    }
                }
            }
        }
        // Stored after the checks, so the next frame's window test compares against this frame's
        // time.
        prevCurTime = curTime;
    }

    /// <summary>
    /// With no actor or contradiction rules the event always plays. Otherwise only the first entry
    /// matching the dialogue actor decides, and any other actor, or none, gives false.
    /// </summary>
    public bool VerifySoundEventTrigger(SoundEvent soundEvent)
    {
        if (soundEvent.validActorContradictions == null || soundEvent.validActorContradictions.Length == 0)
        {
            return true;
        }

        // Stays false when no entry names the current dialogue actor, or when there is no dialogue
        // actor.
        bool result = false;
        for (int i = 0; i < soundEvent.validActorContradictions.Length; i++)
        {
            // Only the first entry whose actorID matches the dialogue actor is evaluated, and the
            // loop stops there. With entries for actors A and B and a dialogue with B, only B's
            // entry counts.
            if (ic.dialogueActor != null && soundEvent.validActorContradictions[i].actorID == ic.dialogueActor.GetID())
            {
                // With no contradiction ID, the check passes only while no triggered contradiction
                // ID contains the actor ID as a substring.
                if (string.IsNullOrEmpty(soundEvent.validActorContradictions[i].contradictionID))
                {
                    
                    result = ic.ContradictionsTriggered.Find((string id) => { return id.Contains(soundEvent.validActorContradictions[i].actorID); }) == null;
                    break;
                }
                // The ID Confession checks that the accusation has finished instead of looking for
                // a contradiction.
                if (soundEvent.validActorContradictions[i].contradictionID == "Confession")
                {
                    result = ic.AccusationMode == AccusationMode.Finished;
                    break;
                }
                // Any other ID is matched as actorID, an underscore and contradictionID: actor A1
                // with C3 looks up A1_C3.
                result = ic.ContradictionsTriggered.Contains(soundEvent.validActorContradictions[i].actorID + "_" + soundEvent.validActorContradictions[i].contradictionID);
                break;
            }
        }
        Debug.Log("Trigger " + soundEvent.name + "? " + result);
        return result;
    }
}
