using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the level's knowledge and what the player has discovered of it: adds knowledge, elements
/// and links as they are given, feeds the knowledge panel and the notification banners, and saves
/// and loads the discovered and new states.
/// </summary>
public class KnowledgeController : MonoBehaviour
{
    // Link property descriptors, looked up by id when a link is drawn
    [SerializeField] private List<KnowledgePropertyData> knowledgeProperties = new List<KnowledgePropertyData>();

    private UI_KnowledgePanel knowledgePanel;
    private UI_NotificationBannerPanel bannerPanel;

    // Working copies of the level's knowledge, so the shared assets keep their authored state
    private readonly List<KnowledgeData> knowledgeList = new List<KnowledgeData>();
    private readonly Dictionary<string, KnowledgeData> knowledgeDict = new Dictionary<string, KnowledgeData>();
    private readonly HashSet<string> discovered = new HashSet<string>();

    public void Initialize(GameManager gm, UIManager um)
    {
        knowledgePanel = um.GetPanel(PanelGroupType.HUD, "knowledge") as UI_KnowledgePanel;
        bannerPanel = um.GetPanel(PanelGroupType.HUD, "notificationBanner") as UI_NotificationBannerPanel;
    }

    public void AssignLevelData(LevelController lc)
    {
        knowledgeList.Clear();
        knowledgeDict.Clear();
        discovered.Clear();

        List<KnowledgeData> levelKnowledge = lc.GetAllKnowledge();

        for (int i = 0; i < levelKnowledge.Count; i++)
        {
            // The same container may sit on several objects of the level
            if (knowledgeDict.ContainsKey(levelKnowledge[i].id))
                continue;

            KnowledgeData kd = Copy(levelKnowledge[i]);
            knowledgeList.Add(kd);
            knowledgeDict.Add(kd.id, kd);
        }
    }

    /// <summary>
    /// Adds whole knowledge entries and marks the given links known. silent adds without banners;
    /// evidence (testimony, sanctum) announces new knowledge with an evidence banner, which opens
    /// the evidence when clicked, instead of a case note banner.
    /// </summary>
    public void AddKnowledgeList(List<string> knowledgeIDs, List<string> linkIDs, bool silent = false, bool evidence = false)
    {
        if (knowledgeIDs != null)
        {
            for (int i = 0; i < knowledgeIDs.Count; i++)
            {
                AddKnowledge(knowledgeIDs[i], null, silent, evidence);
            }
        }

        AddLinks(linkIDs, silent);
        knowledgePanel.UpdateAllLinks();
    }

    public void AddKnowledgeList(List<KnowledgePair> knowledgePairs, List<string> linkIDs)
    {
        for (int i = 0; i < knowledgePairs.Count; i++)
        {
            AddKnowledge(knowledgePairs[i].knowledgeID, knowledgePairs[i].elementID, false, false);
        }

        AddLinks(linkIDs, false);
        knowledgePanel.UpdateAllLinks();
    }

    public void AddKnowledgeElement(string knowledgeID, string elementID)
    {
        AddKnowledge(knowledgeID, elementID, false, false);
    }

    public KnowledgeData GetKnowledge(string id)
    {
        KnowledgeData kd = null;
        if (id != null)
            knowledgeDict.TryGetValue(id, out kd);
        return kd;
    }

    public KnowledgePropertyData GetKnowledgeProperty(string id)
    {
        return knowledgeProperties.Find(p => p.id == id);
    }

    public bool IsKnowledgeDiscovered(string id)
    {
        return id != null && discovered.Contains(id);
    }

    public void OnLanguageChange()
    {
        if (knowledgePanel) knowledgePanel.OnLanguageChange();
        if (bannerPanel) bannerPanel.OnLanguageChange();
    }

    /// <summary>
    /// Known elements and links are kept among the discovered ids, under the element's description
    /// key (knowledge id, "_", element id) and the link id.
    /// </summary>
    public void OnLoadData(SavedGameData.Level level)
    {
        for (int i = 0; i < knowledgeList.Count; i++)
        {
            KnowledgeData kd = knowledgeList[i];

            for (int j = 0; j < kd.elements.Count; j++)
                kd.elements[j].isKnown |= level.GetVal(kd.id + "_" + kd.elements[j].id, level.knowledgeDiscovered);
            for (int j = 0; j < kd.links.Count; j++)
                kd.links[j].known |= level.GetVal(kd.links[j].linkID, level.knowledgeDiscovered);

            if (level.GetVal(kd.id, level.knowledgeDiscovered) && discovered.Add(kd.id))
            {
                kd.isNew = level.GetVal(kd.id, level.knowledgeIsNew);
                knowledgePanel.AddNode(kd);
            }
        }

        knowledgePanel.UpdateAllLinks();
        knowledgePanel.OnLoadData(level);
    }

    public SavedGameData.Level OnSaveData(SavedGameData.Level level)
    {
        List<SavedGameData.Level.BData> known = new List<SavedGameData.Level.BData>();
        level.knowledgeIsNew = new SavedGameData.Level.BData[knowledgeList.Count];

        for (int i = 0; i < knowledgeList.Count; i++)
        {
            KnowledgeData kd = knowledgeList[i];

            known.Add(new SavedGameData.Level.BData { id = kd.id, val = discovered.Contains(kd.id) });
            for (int j = 0; j < kd.elements.Count; j++)
                known.Add(new SavedGameData.Level.BData { id = kd.id + "_" + kd.elements[j].id, val = kd.elements[j].isKnown });
            for (int j = 0; j < kd.links.Count; j++)
                known.Add(new SavedGameData.Level.BData { id = kd.links[j].linkID, val = kd.links[j].known });

            level.knowledgeIsNew[i].id = kd.id;
            level.knowledgeIsNew[i].val = kd.isNew;
        }

        level.knowledgeDiscovered = known.ToArray();
        level.evidenceUISeen = knowledgePanel.OnSaveData();

        return level;
    }

    // Debug key
    public void GainAllPsychologicalEvidence()
    {
        List<string> ids = new List<string>();

        for (int i = 0; i < knowledgeList.Count; i++)
        {
            if (knowledgeList[i].type == KnowledgeType.Psychological)
                ids.Add(knowledgeList[i].id);
        }

        AddKnowledgeList(ids, null, false, true);
    }

    /// <summary>
    /// New knowledge is marked new, shown and announced; known knowledge with a newly known element
    /// is marked updated (unless still new) and announced as an updated case note. Anything else
    /// given again changes nothing.
    /// </summary>
    private void AddKnowledge(string id, string elementID, bool silent, bool evidence)
    {
        KnowledgeData kd = GetKnowledge(id);

        if (kd == null)
        {
            Debug.LogError("KnowledgeController: Couldn't find knowledge " + id);
            return;
        }

        KnowledgeElement element = string.IsNullOrEmpty(elementID) ? null : kd.elements.Find(e => e.id == elementID);
        bool newElement = element != null && !element.isKnown;

        if (element != null)
            element.isKnown = true;

        if (discovered.Add(id))
        {
            kd.isNew = true;
            knowledgePanel.AddNode(kd);

            if (!silent)
            {
                NotificationBannerType type = NotificationBannerType.NewCaseNote;
                if (evidence)
                    type = kd.type == KnowledgeType.Psychological ? NotificationBannerType.NewPsychologyBanner : NotificationBannerType.NewEvidenceBanner;

                bannerPanel.AddKnowledgeBanner(type, kd);
            }
        }
        else if (newElement)
        {
            if (!kd.isNew)
                kd.isUpdated = true;

            // Re-adding a shown node refreshes the description panel; daemons would be listed twice
            if (kd.type != KnowledgeType.Daemon)
                knowledgePanel.AddNode(kd);

            if (!silent)
                bannerPanel.AddKnowledgeBanner(NotificationBannerType.UpdatedCaseNote, kd);
        }
    }

    private void AddLinks(List<string> linkIDs, bool silent)
    {
        if (linkIDs == null)
            return;

        for (int i = 0; i < knowledgeList.Count; i++)
        {
            List<KnowledgeLink> links = knowledgeList[i].links;

            for (int j = 0; j < links.Count; j++)
            {
                if (!links[j].known && linkIDs.Contains(links[j].linkID))
                {
                    links[j].known = true;

                    if (!silent)
                        bannerPanel.AddKnowledgeLinkBanner(links[j]);
                }
            }
        }
    }

    private KnowledgeData Copy(KnowledgeData source)
    {
        KnowledgeData kd = new KnowledgeData
        {
            id = source.id,
            name = source.name,
            longName = source.longName,
            type = source.type,
            icon = source.icon,
            detailedImage = source.detailedImage,
            fullImage = source.fullImage,
            isNew = source.isNew,
            isUpdated = source.isUpdated
        };

        for (int i = 0; i < source.elements.Count; i++)
        {
            kd.elements.Add(new KnowledgeElement { id = source.elements[i].id, description = source.elements[i].description, isKnown = source.elements[i].isKnown });
        }

        for (int i = 0; i < source.links.Count; i++)
        {
            CausalKnowledgeLink causal = source.links[i] as CausalKnowledgeLink;
            kd.links.Add(causal != null ? new CausalKnowledgeLink(causal) : new KnowledgeLink(source.links[i]));
        }

        return kd;
    }
}
