// Stand-in for DarkTonic's FootstepSounds: plays the footstep groups whose tag/layer filter matches the touched object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public enum FootstepTriggerMode
    {
        OnCollision,
        OnTriggerEnter
    }

    [Serializable]
    public class FootstepGroup
    {
        public bool useLayerFilter;
        public List<int> matchingLayers = new List<int>();
        public bool useTagFilter;
        public List<string> matchingTags = new List<string>();
        public string soundType;
    }

    public class FootstepSounds : MonoBehaviour
    {
        public FootstepTriggerMode footstepEvent = FootstepTriggerMode.OnTriggerEnter;
        public List<FootstepGroup> footstepGroups = new List<FootstepGroup>();

        protected virtual void OnTriggerEnter(Collider other)
        {
            if (footstepEvent == FootstepTriggerMode.OnTriggerEnter)
            {
                PlaySoundsIfMatch(other.gameObject);
            }
        }

        protected virtual void OnTriggerEnter2D(Collider2D other)
        {
            if (footstepEvent == FootstepTriggerMode.OnTriggerEnter)
            {
                PlaySoundsIfMatch(other.gameObject);
            }
        }

        protected virtual void OnCollisionEnter(Collision collision)
        {
            if (footstepEvent == FootstepTriggerMode.OnCollision)
            {
                PlaySoundsIfMatch(collision.gameObject);
            }
        }

        protected virtual void OnCollisionEnter2D(Collision2D collision)
        {
            if (footstepEvent == FootstepTriggerMode.OnCollision)
            {
                PlaySoundsIfMatch(collision.gameObject);
            }
        }

        protected void PlaySoundsIfMatch(GameObject other)
        {
            foreach (FootstepGroup group in footstepGroups)
            {
                if (group.useLayerFilter && !group.matchingLayers.Contains(other.layer))
                {
                    continue;
                }
                if (group.useTagFilter && !group.matchingTags.Contains(other.tag))
                {
                    continue;
                }
                PlayFootstepGroup(group);
            }
        }

        protected void PlayFootstepGroup(FootstepGroup group)
        {
            if (group != null && !string.IsNullOrEmpty(group.soundType))
            {
                MasterAudio.PlayGroup(group.soundType, transform);
            }
        }
    }
}
