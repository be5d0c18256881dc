// Stand-in for Rewired's Player: reads the actions of the action map from UnityEngine.Input.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        private const float DoublePressSpeed = 0.3f;

        private sealed class PressHistory
        {
            public int frame = -1;
            public float lastTime = float.MinValue;
            public float previousTime = float.MinValue;
        }

        private readonly Dictionary<string, PressHistory> presses = new Dictionary<string, PressHistory>();

        public bool GetButton(string actionName)
        {
            ActionBinding binding = Binding(actionName);
            return AnyHeld(binding.positive) || AnyHeld(binding.negative);
        }

        public bool GetButtonDown(string actionName)
        {
            Track(actionName);
            ActionBinding binding = Binding(actionName);
            return AnyDown(binding.positive) || AnyDown(binding.negative);
        }

        public bool GetButtonUp(string actionName)
        {
            ActionBinding binding = Binding(actionName);
            return (AnyUp(binding.positive) || AnyUp(binding.negative)) && !GetButton(actionName);
        }

        // True on the frame of a press that comes within DoublePressSpeed seconds of the previous press.
        public bool GetButtonDoublePressDown(string actionName)
        {
            PressHistory history = Track(actionName);
            if (!GetButtonDown(actionName))
            {
                return false;
            }
            float interval = history.lastTime - history.previousTime;
            return interval >= 0f && interval <= DoublePressSpeed;
        }

        /// <summary>
        /// Keys give exactly -1, 0 or 1 on the frame they change, without the gravity and
        /// sensitivity that Rewired's GetAxis applies to digital inputs.
        /// </summary>
        public float GetAxis(string actionName)
        {
            ActionBinding binding = Binding(actionName);
            float value = 0f;
            if (AnyHeld(binding.positive))
            {
                value += 1f;
            }
            if (AnyHeld(binding.negative))
            {
                value -= 1f;
            }
            if (binding.mouseAxis != null)
            {
                value += Input.GetAxis(binding.mouseAxis);
            }
            return value;
        }

        public Vector2 GetAxis2D(string xAxisActionName, string yAxisActionName)
        {
            return new Vector2(GetAxis(xAxisActionName), GetAxis(yAxisActionName));
        }

        private static ActionBinding Binding(string actionName)
        {
            ActionBinding binding;
            if (!ActionMap.actions.TryGetValue(actionName, out binding))
            {
                Debug.LogError("Rewired: unknown action " + actionName);
                return new ActionBinding();
            }
            return binding;
        }

        // Records the time of each press of the action, once per frame, as long as the action is asked for on that frame.
        private PressHistory Track(string actionName)
        {
            PressHistory history;
            if (!presses.TryGetValue(actionName, out history) || Time.frameCount < history.frame)
            {
                history = new PressHistory();
                presses[actionName] = history;
            }
            ActionBinding binding = Binding(actionName);
            // Presses reach the history only through these calls, so a double press counts only
            // when the action was asked for on both press frames; Rewired records every press on
            // its own.
            if (history.frame != Time.frameCount && (AnyDown(binding.positive) || AnyDown(binding.negative)))
            {
                history.frame = Time.frameCount;
                history.previousTime = history.lastTime;
                history.lastTime = Time.unscaledTime;
            }
            return history;
        }

        private static bool AnyHeld(KeyCode[] keys)
        {
            return System.Array.Exists(keys, Input.GetKey);
        }

        private static bool AnyDown(KeyCode[] keys)
        {
            return System.Array.Exists(keys, Input.GetKeyDown);
        }

        private static bool AnyUp(KeyCode[] keys)
        {
            return System.Array.Exists(keys, Input.GetKeyUp);
        }
    }
}
