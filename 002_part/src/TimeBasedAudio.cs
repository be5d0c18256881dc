/*
 * Sets audio mixer parameters from the in-game hour. For each MixerChannel mod, TimeUpdate writes
 * inVal when enabled and outVal otherwise, blending within activationTimeSpan minutes of startHour
 * or endHour. Mods marked stopsWhenTimePaused are muted while testimony is active and time has not
 * moved since the last update. Sfx mods are left alone.
 */
using UnityEngine;
using UnityEngine.Audio;

public class TimeBasedAudio : TimeBasedComponent
{
    public enum ModType
    {
        MixerChannel,
        Sfx,
    };

    [System.Serializable]
	public struct SoundMod
	{
		public ModType type;
		public AudioMixer audioMixer;
        public string parameter;
        [Tooltip("Value of parameter to be when time is outside of [Start Hour, End Hour] range")]
        public float outVal;
        [Tooltip("Value of parameter to be when time is between of [Start Hour, End Hour] range")]
        public float inVal;
        public float muteVal;
		[Tooltip("Time that it takes for parameter to transition from outVal to inVal in minutes and vice-versa")]
		[Range(0,60)]
		public float activationTimeSpan;
        public bool stopsWhenTimePaused;
	}

    public SoundMod[] soundMods = new SoundMod[1];

    /// <summary>
    /// Time from the previous TimeUpdate, compared with the current time to detect that time is
    /// paused.
    /// </summary>
    private float prevTime;
    /// <summary>
    /// Minutes per hour; it converts activationTimeSpan into the hour units used by curTime.
    /// </summary>
    private float timeConversion = 60;

	protected override void TimeUpdate(bool enable, float curTime)
	{
        for (int i = 0; i < soundMods.Length; i++)
        {
            switch (soundMods[i].type)
            {
                case ModType.MixerChannel:
                    soundMods[i].audioMixer.SetFloat(soundMods[i].parameter, CalculateValue(soundMods[i], enable, curTime));
                    break;
                case ModType.Sfx:
                    break;
                default:
                    break;
            }
        }
        prevTime = curTime;
    }

    /// <summary>
    /// Calculates relative value for inactive state depending on how close is the curTime to either startTime or endTime.
    /// This is done by measuring the delta times between curTime and startTime or endTime and taking into account activationTimeSpan.
    /// </summary>
    float CalculateValue(SoundMod mod, bool enable, float curTime)
    {
        // Checked before enable, so paused time during testimony mutes even an enabled mod.
        if (mod.stopsWhenTimePaused && IsTestimonyActive && prevTime == curTime)
        {
            return mod.muteVal;
        }
        float curCloseness = Mathf.Min(Mathf.Abs(startHour - curTime), Mathf.Abs(endHour - curTime));
        if (enable)
        {
            return mod.inVal;
        }
        // Example with startHour 9, endHour 17 and a 30-minute span: curTime 8.75 is 0.25 hours
        // from the start, within 0.5, so it blends over 8.5 to 9. A disabled curTime of 17.2
        // blends over 17 to 17.5, and a disabled curTime of 7 returns outVal.
        bool fade = mod.activationTimeSpan / timeConversion >= curCloseness;
        if (fade)
        {
            if (curTime < startHour)
            {
                return GetRelativeFloatValue(mod.outVal, mod.inVal, startHour - mod.activationTimeSpan / timeConversion, startHour, curTime);
            }
            else
            {
                return GetRelativeFloatValue(mod.inVal, mod.outVal, endHour, endHour + mod.activationTimeSpan / timeConversion, curTime);
            }
        }
        else
        {
            return mod.outVal;
        }
    }
}
