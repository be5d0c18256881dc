// Stand-in for Rewired's editor-made input data: the fixed keyboard/mouse bindings of the actions the game asks for.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    internal sealed class ActionBinding
    {
        // Keys (or KeyCode.Mouse0..Mouse6 for mouse buttons) giving +1, keys giving -1, and a mouse axis added to the value.
        public KeyCode[] positive = new KeyCode[0];
        public KeyCode[] negative = new KeyCode[0];
        public string mouseAxis;
    }

    internal static class ActionMap
    {
        /// <summary>
        /// Bindings are fixed to keyboard and mouse; Rewired's joystick maps and runtime remapping
        /// have no counterpart here.
        /// </summary>
        public static readonly Dictionary<string, ActionBinding> actions = new Dictionary<string, ActionBinding>
        {
            { "MouseLeftClick",   new ActionBinding { positive = new[] { KeyCode.Mouse0 } } },
            { "MouseRightClick",  new ActionBinding { positive = new[] { KeyCode.Mouse1 } } },
            { "MouseX",           new ActionBinding { mouseAxis = "Mouse X" } },
            { "MouseY",           new ActionBinding { mouseAxis = "Mouse Y" } },
            { "CameraZoom",       new ActionBinding { mouseAxis = "Mouse ScrollWheel" } },
            { "Rotate",           new ActionBinding { positive = new[] { KeyCode.Mouse1 } } },
            { "Pan",              new ActionBinding { positive = new[] { KeyCode.Mouse2 } } },
            { "PauseMenu",        new ActionBinding { positive = new[] { KeyCode.Escape } } },
            { "Pause",            new ActionBinding { positive = new[] { KeyCode.Space } } },
            { "ConfirmDialogue",  new ActionBinding { positive = new[] { KeyCode.Return, KeyCode.KeypadEnter } } },
            { "PanHorizontal",    new ActionBinding { positive = new[] { KeyCode.D, KeyCode.RightArrow }, negative = new[] { KeyCode.A, KeyCode.LeftArrow } } },
            { "PanVertical",      new ActionBinding { positive = new[] { KeyCode.W, KeyCode.UpArrow }, negative = new[] { KeyCode.S, KeyCode.DownArrow } } },
            { "RotateHorizontal", new ActionBinding { positive = new[] { KeyCode.E }, negative = new[] { KeyCode.Q } } },
            { "RotateVertical",   new ActionBinding { positive = new[] { KeyCode.PageUp }, negative = new[] { KeyCode.PageDown } } }
        };
    }
}
