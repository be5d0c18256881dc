/*
 * Owns the tutorial steps found under the UI manager's tutorial parent, along with the single
 * currently active step. An activation request finds a step by module id and replaces the active
 * step with whatever that step's Activate returns, so a refused request keeps the old one. Reset,
 * language change, save and load are forwarded to the steps. Reset also clears the list, after
 * which most calls return early.
 */
using System.Collections;
using UnityEngine;

public class TutorialController : MonoBehaviour
{
    #region Priv Variables
    /// <summary>
    /// Null before Initialize and after ResetTutorials.
    /// </summary>
    private TutorialBox[] tutorials;

    private TutorialBox currentActiveTutorial;
    #endregion 

    #region Interface
    /// <summary>
    /// True while the active step's module is unfinished; that result may depend on the step's end
    /// step.
    /// </summary>
    public bool AnyModuleActive
    {
        get
        {
            if (currentActiveTutorial == null) return false; 
            return currentActiveTutorial != null && !currentActiveTutorial.ModuleCompleted();
        }
    }

    public bool AllowPauseMenuAccess
    {
        get
        {
            if (currentActiveTutorial == null) return true; 
            return currentActiveTutorial.AllowPauseMenuAccess;
        }
    }

    /// <summary>
    /// Called by UIManager when the current level is loaded to register all relevant references in each tutorial module
    /// </summary>
    public void Initialize(GameManager gm, UIManager um)
    {
        // Called without the include-inactive flag, so steps on inactive objects are not
        // collected.
        tutorials = um.tutorialObjectsParent.GetComponentsInChildren<TutorialBox>();
        for (int i = 0; i < tutorials.Length; i++)
        {
            tutorials[i].Initialize(gm, um, this);
        }
    }

    public void ResetTutorials()
    {
        if (tutorials == null) return;

        currentActiveTutorial = null;
        for (int i = tutorials.Length-1; i >= 0 ; i--)
        {
            tutorials[i].OnReset();
        }

        tutorials = null;
    }

    public void OnLanguageChange()
    {
        if (tutorials == null) return;
        for (int i = 0; i < tutorials.Length; i++)
            tutorials[i].OnLanguageChange();
    }

    public void Activate(TutorialModule id, string knowledgeID = "")
    {
        if (tutorials == null) return;
        // Only the first step with a matching id is asked to activate.
        for (int i = 0; i < tutorials.Length; i++)
        {
            if (id == tutorials[i].id)
            {
                currentActiveTutorial = tutorials[i].Activate(currentActiveTutorial, knowledgeID); 
                return;
            }
        }
    }

    public void ActivateAfterDelay(TutorialModule id, string knowledgeID = "", float delay = 1.0f)
    {
        StartCoroutine(ActivateAfterDelayCoroutine(id, knowledgeID, delay)); 
    }

    IEnumerator ActivateAfterDelayCoroutine(TutorialModule id, string knowledgeID = "", float delay = 1.0f)
    {
        // Realtime wait, so a paused or scaled time scale does not stretch the delay.
        yield return new WaitForSecondsRealtime(delay);
        this.Activate(id, knowledgeID); 
    }

    public bool IsActiveModule(TutorialModule id)
    {
        if (currentActiveTutorial == null) return false;
        return currentActiveTutorial.id == id;
    }

    public bool HasCompleted(TutorialModule id)
    {
        // With no steps loaded every module counts as complete. When several steps share an id,
        // all of them must be complete.
        if (tutorials == null) return true;
        for (int i = 0; i < tutorials.Length; i++)
        {
            if (id == tutorials[i].id && !tutorials[i].HasCompleted())
            {
                return false; 
            }
        }

        return true;
    }

    public SavedGameData.Level OnSaveData(SavedGameData.Level level)
    {
        if (tutorials == null) return level;

        // Each entry stores the module-level result, so a step whose end step is unfinished is
        // saved as not complete.
        level.tutorials = new SavedGameData.Level.BData[tutorials.Length];
        for (int i = 0; i < tutorials.Length; i++)
        {
            level.tutorials[i].id = tutorials[i].id.ToString();
            level.tutorials[i].val = tutorials[i].ModuleCompleted();
        }

        return level;
    }

    public void OnLoadData(SavedGameData.Level level)
    {
        for (int i = 0; i < tutorials.Length; i++)
        {
            // Steps saved as complete are restored through their OnLoadData; the others keep their
            // current state.
            if(level.GetVal(tutorials[i].id.ToString(), level.tutorials))
            {
                tutorials[i].OnLoadData();
            }
        }
    }
    #endregion
}
