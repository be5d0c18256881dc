// Stand-in for DarkTonic's MasterAudio: sound groups, playlists and buses on the audio stand-in. Each sound group or
// playlist is a child of the MasterAudio object named after it, holding an AudioSource; a custom event plays the group
// of the same name at its origin. Without a MasterAudio object in the scenes the calls do nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    [Serializable]
    public class GroupBus
    {
        public string busName;
        public float volume = 1f;
    }

    public class MasterAudio : MonoBehaviour
    {
        public List<GroupBus> groupBuses = new List<GroupBus>();

        /// <summary>
        /// Found anew on every call, whereas MasterAudio keeps its instance; with several
        /// MasterAudio objects in the scenes, the one used is whichever FindObjectOfType returns.
        /// </summary>
        private static MasterAudio Instance
        {
            get { return FindObjectOfType<MasterAudio>(); }
        }

        public static void FireCustomEvent(string customEventName, Transform originObject, bool logDupe = false)
        {
            PlayGroup(customEventName, originObject);
        }

        public static GroupBus GrabBusByName(string busName)
        {
            MasterAudio ma = Instance;
            return ma == null ? null : ma.groupBuses.Find(b => b.busName == busName);
        }

        public static void TriggerPlaylistClip(string playlistControllerName, string clipName)
        {
            AudioSource source = Source(playlistControllerName);
            if (source != null)
            {
                // Plays a new clip of zero samples named clipName, not the playlist's clip of that
                // name as MasterAudio would, so the playlist source holds no sound.
                source.clip = AudioClip.Create(clipName, 0, 1, 44100, false);
                source.Play();
            }
        }

        public static void PausePlaylist(string playlistControllerName)
        {
            AudioSource source = Source(playlistControllerName);
            if (source != null)
            {
                source.Pause();
            }
        }

        public static void UnpausePlaylist(string playlistControllerName)
        {
            AudioSource source = Source(playlistControllerName);
            if (source != null)
            {
                source.UnPause();
            }
        }

        public static void StopPlaylist(string playlistControllerName)
        {
            AudioSource source = Source(playlistControllerName);
            if (source != null)
            {
                source.Stop();
            }
        }

        internal static void PlayGroup(string groupName, Transform origin)
        {
            AudioSource source = Source(groupName);
            if (source != null)
            {
                if (origin != null)
                {
                    source.transform.position = origin.position;
                }
                source.Play();
            }
        }

        private static AudioSource Source(string name)
        {
            MasterAudio ma = Instance;
            if (ma == null)
            {
                return null;
            }
            Transform child = ma.transform.Find(name);
            AudioSource source = child != null ? child.GetComponentInChildren<AudioSource>() : null;
            if (source == null)
            {
                Debug.LogWarning("MasterAudio: no sound group or playlist named '" + name + "'");
            }
            return source;
        }
    }
}
