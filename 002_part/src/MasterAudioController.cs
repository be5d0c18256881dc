/*
 * Thin wrapper that reads and writes named exposed parameters on one serialized audio mixer; the
 * success flag from GetFloat is ignored.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MasterAudioController : MonoBehaviour
{
	[SerializeField]
	private AudioMixer masterAudioMixer;

    public void SetParameter(string paramName, float value)
    {
        masterAudioMixer.SetFloat(paramName, value);
    }

    public float GetParameter(string paramName)
    {
        float param;
        masterAudioMixer.GetFloat(paramName, out param);
        return param;
    }
}
