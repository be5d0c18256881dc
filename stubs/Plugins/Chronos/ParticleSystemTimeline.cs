// Stand-in for the Chronos plug-in's ParticleSystemTimeline, with the game's own additions: plays the timeline's particle system.
using UnityEngine;

namespace Chronos
{
    public class ParticleSystemTimeline
    {
        readonly ParticleSystem component;

        public ParticleSystemTimeline(ParticleSystem component)
        {
            this.component = component;
        }

        public void Play()
        {
            component.Play();
        }
    }
}
