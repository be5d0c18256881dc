/*
 * Stacks notification banners for newly found knowledge and resizes the panel to fit them. Each
 * banner is cloned from a template and given this panel, then shown, appended to activeBanners and
 * moved to the last sibling, so index 0 is the oldest. Banners leave the list when selected,
 * cleared or destroyed, and destroyed ones are swept out in the next Update. The panel hides once
 * no remaining banner reports NotificationActive. The first evidence banner also drives the
 * tutorial, blocking banner hiding until a banner is followed through to its evidence.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UI_NotificationBannerPanel : BasePanel
{
    /// <summary>
    /// Cleared while the evidence-found tutorial prompt is the active module, and set again once
    /// the completion step becomes active.
    /// </summary>
    private bool _allowBannerHiding = true;
    public bool allowBannerHiding { get { return _allowBannerHiding; } }

    [SerializeField] protected UI_NotificationBanner bannerTemplate;
    [SerializeField] protected RectTransform bannerParent;
    /// <summary>
    /// Ordered oldest first; an entry reads as null once its banner's GameObject is destroyed,
    /// until the next cleanup removes it.
    /// </summary>
    [SerializeField] protected List<UI_NotificationBanner> activeBanners = new List<UI_NotificationBanner>();

    // whether or not to allow the shortcut to work at all
    public bool allowBannerShortcut = true;

    // caches to avoid frequent lookups
    private InterrogationController ic;
    private TutorialController tc;

    private const int MAX_BANNER_COUNT = 3;
    private bool cleanUpEmptyElements = false;

    public override void AssignReferences(GameManager gm, UIManager uiManager)
    {
        base.AssignReferences(gm, uiManager);
        ic = gm.interrogationController;
        tc = gm.tutorialController;
    }

    public override void Reinitilize()
    {
        base.Reinitilize();
        // Only forgets the references; the banner objects themselves are neither hidden nor
        // destroyed here.
        activeBanners.Clear();
    }

    public void OnLanguageChange()
    {
        for (int i = 0; i < activeBanners.Count; i++)
        {
            activeBanners[i].OnLanguageChange();
        }
    }

    #region Banner Access
    /// <summary>
    /// Add a non-case-critical notification banner to the panel
    /// </summary>
    /// <param name="type">Type of banner</param>
    /// <param name="data">Data to assign banner for display</param>
    public void AddKnowledgeBanner(NotificationBannerType type, KnowledgeData data)
    {
        // No banner is created while the sanctum panel is open.
        if (uiManager.sanctumPanel.IsVisible()) return;

        UI_NotificationBanner banner = InstantiateBanner();
        banner.AssignData(type, data.id, data.name, data.icon, data.type);
        AddBannerToList(banner);

        // The prompt is requested only until it has been completed, and hiding is blocked only if
        // the tutorial controller actually made it the active module.
        if(!tc.HasCompleted(TutorialModule.EvidenceFound_Prompt))
        {
            tc.Activate(TutorialModule.EvidenceFound_Prompt);

            if (tc.IsActiveModule(TutorialModule.EvidenceFound_Prompt))
                _allowBannerHiding = false;
        }

        Show();
    }

    public void AddKnowledgeLinkBanner(KnowledgeLink link) { }
    #endregion

    #region Banner Functionality
    private void AddBannerToList(UI_NotificationBanner banner)
    {
        banner.Show();
        activeBanners.Add(banner);
        banner.GetComponent<RectTransform>().SetAsLastSibling();
        AdjustHeight();
    }

    private UI_NotificationBanner InstantiateBanner()
    {
        UI_NotificationBanner banner = Instantiate<UI_NotificationBanner>(bannerTemplate, bannerParent);
        banner.Initialize(this);
        return banner;
    }

    /// <summary>
    /// Select to open corresponding UI element for the selected banner element
    /// </summary>
    /// <param name="banner"></param>
    public void OnBannerSelected(UI_NotificationBanner banner, bool navigate)
    {
        // With the shortcut disabled, a click does nothing and the banner stays.
        if (!allowBannerShortcut) return;

        activeBanners.Remove(banner);
        banner.Hide();
        
        // When navigate is false the banner is simply dismissed.
        if (!navigate) return;

        // navigate to the related UI element
        switch (banner.type)
        {
            // navigate to provided evidence or evidence link
            case NotificationBannerType.NewEvidenceBanner:
            case NotificationBannerType.NewPsychologyBanner:

                // Evidence and psychology banners both advance the tutorial and open the knowledge
                // entry matching the banner's id; other banner types are only dismissed.
                tc.Activate(TutorialModule.EvidenceFound_Complete);
                if(tc.IsActiveModule(TutorialModule.EvidenceFound_Complete))
                    _allowBannerHiding = true;

                ic.OnKnowledgeSelected(banner.id);
                break;
        }
    }

    public void ClearTopBanner()
    {
        if (activeBanners.Count > 0)
        {
            // Index 0 holds the oldest banner.
            activeBanners[0].Hide();
            activeBanners.RemoveAt(0);
        }
    }

    public void ClearBanner(string id)
    {
        for (int i = activeBanners.Count - 1; i >= 0; i--)
        {
            if (activeBanners[i].id == id)
            {
                activeBanners[i].Hide();
                // Entries are nulled rather than removed; Hide's callback strips the nulls so far,
                // which all lie after i, so walking from the end keeps the indices valid.
                activeBanners[i] = null;
            }
        }

        activeBanners.RemoveAll(a => a == null);
    }

    public void OnBannerDestroyed()
    {
        // Only raises the flag; the list is swept and the height recomputed in the next Update.
        cleanUpEmptyElements = true;
    }

    public void OnBannerHidden()
    {
        // Unity's == null is true for destroyed banners, so this also drops them.
        activeBanners.RemoveAll(a => a == null);
        // The panel hides only when none of the remaining banners is still active.
        if (activeBanners.FindAll(a => a.NotificationActive).Count == 0)        
            Hide();
    }
    #endregion

    private void Update()
    {
        if (cleanUpEmptyElements)
        {
            activeBanners.RemoveAll(a => a == null);
            AdjustHeight();
            cleanUpEmptyElements = false;
        }

        // Also hides a visible panel whose list has become empty by any route.
        if (IsVisible() && activeBanners.Count == 0)        
            OnBannerHidden();        
    }

    public void AdjustHeight()
    {
        // Allows 40 units per banner plus a fixed 40, so three banners give 160.
        float verticalHeight = 40 * activeBanners.Count;
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, 40 + verticalHeight);
    }
}
