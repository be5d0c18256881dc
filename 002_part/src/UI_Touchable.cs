namespace UnityEngine.UI
{
    /// <summary>
    /// An invisible Graphic: draws nothing but catches raycasts (e.g. a drag handle).
    /// </summary>
    public class UI_Touchable : Graphic
    {
    }
}
