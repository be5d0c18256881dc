/*
 * Sets the system cursor visible in Awake when mode is ENABLE and hidden when it is DISABLE.
 */
using UnityEngine;



public class CursorModifier : MonoBehaviour {

    

    public enum Mode { ENABLE, DISABLE };
    public Mode mode;

    void Awake()
    {
        Cursor.visible = ( mode == Mode.ENABLE );
    }

}
