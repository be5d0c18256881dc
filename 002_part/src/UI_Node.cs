/*
 * Represents one entry of the knowledge board: it holds a KnowledgeData, shows its localized name,
 * an update badge and a selection box, and tracks line renderers that leave or reach it.
 * Initialize must run first to cache the rects, panel and Selectable, and AssignData then binds
 * the data. Clicks go to the panel by id, and setting IsUpdated relabels the node and toggles the
 * badge.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using I2.Loc;
using TMPro;

/* Contains functions relating to the UI functioning of the puzzle in the 'knowledge base'.
 * Methods include: initializing nodes, being selected, assigning data, etc.*/
public class UI_Node : MonoBehaviour, IUpdateable, IPointerClickHandler
{
    #region VARIABLES

    private bool isUpdated = false;

    protected List<UI_KnowledgeLineRenderer> originatingLinks = new List<UI_KnowledgeLineRenderer>();
    protected List<UI_KnowledgeLineRenderer> arrivingLinks = new List<UI_KnowledgeLineRenderer>();

    [SerializeField] protected bool allowDrag = true;
    [SerializeField] protected Color32 normalTextColour = new Color32(255, 255, 255, 255);
    protected Color32 disabledTextColour = new Color32(75, 75, 75, 255);

    #endregion
    #region DATA

    /// <summary>
    /// When set, GetName reports the parent's GameObject name instead of this node's.
    /// </summary>
    [System.NonSerialized] public UI_Node parentNode;

    [HideInInspector] public RectTransform rect;
    protected RectTransform parentRect;
    protected UI_KnowledgePanel panel;

    public KnowledgeData data;
    /// <summary>
    /// Empty string when no data has been assigned.
    /// </summary>
    public string ID { get { return (data != null) ? data.id : ""; } }

    public string GetName()
    {
        if (parentNode != null)
            return parentNode.name;
        else
            return name;
    }
    #endregion
    #region REFERENCES

    [SerializeField] protected TextMeshProUGUI nodeNameLabel;
    [SerializeField] protected Image nodeImage;
    [SerializeField] protected Image selectionBox;
    [SerializeField] protected UI_NotificationBadge updateBadge;
    [SerializeField] protected UI_TooltipTrigger tooltipTrigger;
    protected Selectable selectable;

    #endregion
    #region PUBLIC FUNCTIONS

    public bool IsUpdated {
        get
        {
            return isUpdated;
        }
        set
        {
            isUpdated = value;
            // Every assignment, even of an unchanged value, relabels the node and shows or hides
            // the badge.
            OnUpdateStateChanged();
        }
    }

    public bool Interactable
    {
        get { return selectable.interactable; }
    }

    public virtual void Initialize(UI_KnowledgePanel panel, UI_Node parentNode = null)
    {
        rect = GetComponent<RectTransform>();
        parentRect = rect.parent.GetComponent<RectTransform>();
        this.panel = panel;
        this.parentNode = parentNode;

        selectable = GetComponent<Selectable>();

        if (updateBadge)
            updateBadge.Initialize();
    }

    public virtual void AssignData(KnowledgeData data)
    {
        this.data = data;

        // Renames the GameObject to the id, so GetName and name-based matching such as
        // ContainsOriginatingLink work with ids.
        name = data.id;

        AdjustNameLabel();

        // A node counts as updated when its data is either new or changed.
        IsUpdated = data.isNew || data.isUpdated;

        if (tooltipTrigger != null)
        {
            // The key is the level name, then "/KNOWLEDGE_NAME_", then the id; for level "L1" and
            // id "key" it is "L1/KNOWLEDGE_NAME_key", the same key AdjustNameLabel translates.
            tooltipTrigger.Initialize(GameManager.CurrentLevelName + "/KNOWLEDGE_NAME_" + data.id, panel, TooltipType.Knowledge);
        }
    }
    
    public void OnHideBadge()
    {
        if (updateBadge)
        {
            updateBadge.OnHideBadge();
        }
        badgeIsHidden = true;
    }

    public bool HiddenBadge()
    {
        return badgeIsHidden;
    }

    public void ForceAssignText(string text)
    {
        nodeNameLabel.text = text.ToUpper();
    }
    #endregion
    #region SELECTING


    public void OnPointerClick(PointerEventData data)
    {
        // Clicks on a non-interactable node are ignored; this.data below is the node's
        // KnowledgeData, not the event argument of the same name.
        if (selectable && !selectable.interactable)
            return;
        
        if (panel)
        {
            panel.OnKnowledgeSelected(this.data.id);
        }
    }

    public virtual void OnSelected()
    {
        selectionBox.gameObject.SetActive(true);

        AdjustNameLabel();
        // Reading the flags again lets a selection refresh the badge if the data changed since
        // AssignData.
        IsUpdated = data.isNew || data.isUpdated;
    }
    
    public void OnDeselected()
    {
        selectionBox.gameObject.SetActive(false);
    }

    public void SetInteractable(bool interactable)
    {
        if(selectable)
            selectable.interactable = interactable;
        if (nodeNameLabel)
            nodeNameLabel.color = interactable ? normalTextColour : disabledTextColour;
    }

    private bool badgeIsHidden = false;

    private void OnUpdateStateChanged()
    {
        AdjustNameLabel();

        if (isUpdated) {
            updateBadge.OnShowBadge();
            badgeIsHidden = false;
        }
        else
        {
            updateBadge.OnHideBadge();
            badgeIsHidden = true;
        }
    }

    public void AdjustNameLabel()
    {
        // Falls back to data.name when the translation lookup returns null or an empty string.
        string translation = LocalizationManager.GetTranslation(GameManager.CurrentLevelName + "/KNOWLEDGE_NAME_" + data.id);

        if (nodeNameLabel != null)
            nodeNameLabel.text = string.IsNullOrEmpty(translation) ? data.name : translation;

        if (tooltipTrigger != null)
            tooltipTrigger.OnLanguageChange();
    }
    #endregion
    #region LINE RENDERER

    public virtual List<UI_KnowledgeLineRenderer> GetAllLinks()
    {
        // Returns a new list with the originating links first, then the arriving ones, so changing
        // it leaves the node's own lists untouched.
        List<UI_KnowledgeLineRenderer> allLinks = new List<UI_KnowledgeLineRenderer>();
        allLinks.AddRange(originatingLinks);
        allLinks.AddRange(arrivingLinks);
        return allLinks;
    }

    public void RemoveLink(UI_KnowledgeLineRenderer link)
    {
        // Removes the first matching entry from each list, so a link is dropped whichever
        // direction it was added in.
        originatingLinks.Remove(link);
        arrivingLinks.Remove(link);
    }

    public void ClearNullLinks()
    {
        originatingLinks.RemoveAll(l => l == null);
        arrivingLinks.RemoveAll(l => l == null);
    }

    public void AddOriginatingLink(UI_KnowledgeLineRenderer link)
    {
        originatingLinks.Add(link);
    }
    
    public bool ContainsOriginatingLink(string targetID) => originatingLinks.Find(l => l.pointB.name == targetID) != null;

    public void AddArrivingLink(UI_KnowledgeLineRenderer link)
    {
        arrivingLinks.Add(link);
    }
    #endregion
    #region INTERNAL FUNCTIONS

    public Vector2 FindSpawnCoords(Vector2 lastCoords)
    {
        // Random.Range(0, 100) with ints yields 0 to 99, so each axis picks +2 on 51 to 99 (49 in
        // 100) and -2 otherwise.
        float x = Random.Range(0, 100) > 50 ? 2 : -2;
        float y = Random.Range(0, 100) > 50 ? 2 : -2;

        // The offset is two node sizes per axis; at (10, 0) with size (100, 40) the result is one
        // of (210, 80), (210, -80), (-190, 80) or (-190, -80).
        return rect.anchoredPosition + new Vector2(x * rect.sizeDelta.x, y * rect.sizeDelta.y);
    }

    public void SetParentNode(UI_Node parentNode)
    {
        SetParentRect(parentNode.rect);
        this.parentNode = parentNode;
    }

    public void SetParentRect(RectTransform newParent)
    {
        this.parentRect = newParent;
        rect.SetParent(newParent);
    }

    #endregion
}
