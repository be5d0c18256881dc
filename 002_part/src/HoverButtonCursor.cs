/// <summary>
/// Cursor shapes a hover button can show: default, point, grab, eye, or speak.
/// </summary>
public enum HoverButtonCursor { Default, Point, Grab, Eye, Speak }
