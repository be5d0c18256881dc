/*
 * Switches the mouse cursor between six looks assigned in the inspector and turns its visibility
 * on and off through Unity's Cursor API. A lock flag freezes the current look: while it is set,
 * every SetTo method returns without changing anything, but Show and Hide still work.
 */
using UnityEngine;

public class CursorController : MonoBehaviour
{
    [SerializeField]
    private CursorVariant cursor_defualt;

    [SerializeField]
    private CursorVariant cursor_point;

    [SerializeField]
    private CursorVariant cursor_grab;

    [SerializeField]
    private CursorVariant cursor_eye;

    [SerializeField]
    private CursorVariant cursor_magnify;

    [SerializeField]
    private CursorVariant cursor_speak;

    /// <summary>
    /// Set by Lock and cleared by Unlock. It guards only the SetTo methods, not visibility.
    /// </summary>
    private bool locked;

    public void Show()
    {
        Cursor.visible = true;
    }

    public void Hide()
    {
        Cursor.visible = false;
    }

    public void Lock()
    {
        locked = true;
    }

    public void Unlock()
    {
        locked = false;
    }

    public void SetToDefualt()
    {
        // The call is dropped, not deferred, so Unlock does not apply any look requested while the
        // lock was on.
        if (locked) return;

        Cursor.SetCursor(cursor_defualt.texture, cursor_defualt.hotspot, cursor_defualt.cursorMode);
    }

    public void SetToPoint()
    {
        if (locked) return;

        Cursor.SetCursor(cursor_point.texture, cursor_point.hotspot, cursor_point.cursorMode);
    }

    public void SetToGrab()
    {
        if (locked) return;

        Cursor.SetCursor(cursor_grab.texture, cursor_grab.hotspot, cursor_grab.cursorMode);
    }

    public void SetToEye()
    {
        if (locked) return;

        Cursor.SetCursor(cursor_eye.texture, cursor_eye.hotspot, cursor_eye.cursorMode);
    }

    public void SetToMagnify()
    {
        if (locked) return;

        Cursor.SetCursor(cursor_magnify.texture, cursor_magnify.hotspot, cursor_magnify.cursorMode);
    }

    public void SetToSpeak()
    {
        if (locked) return;

        Cursor.SetCursor(cursor_speak.texture, cursor_speak.hotspot, cursor_speak.cursorMode);
    }

    /// <summary>
    /// Bundles the three arguments that are passed straight to Cursor.SetCursor: the texture, the
    /// hotspot offset from the texture's top-left corner, and the CursorMode.
    /// </summary>
    [System.Serializable]
    public struct CursorVariant
    {
        public Texture2D texture;
        public Vector2 hotspot;
        public CursorMode cursorMode;

    }
}
