using UnityEngine;


/// <summary>
/// Forwards file actions to handlers registered under fixed keys in the action dictionary.
/// </summary>
public class UI_RecordingFileIOPanel : BasePanel
{
    #region Button Callbacks
    public void OnExport()
    {
        actionDict["ExportRecording"]();
    }
    
    public void OnImport()
    {
        actionDict["ImportRecording"]();
    }

    public void OnCreateNew()
    {
        actionDict["CreateNewRecording"]();
    }
    #endregion   
}
