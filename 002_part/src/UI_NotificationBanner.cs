/*
 * A single notification banner. Its panel calls Initialize, then AssignData to fill in text and
 * icon, then Show, which starts a five-second timer advanced in Update. When the timer runs out
 * and the panel allows hiding, Hide clears the animator's Show flag and notifies the panel.
 * OnHideAnimFinished destroys the banner and reports that to the panel too.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_NotificationBanner : MonoBehaviour
{
    private const float NOTIFICATION_DURATION = 5;

    /// <summary>
    /// %name is replaced by the localised knowledge name, or by the description text when no
    /// translation comes back.
    /// </summary>
    public string NEW_CASE_NOTE_TEMPLATE = "<color=#FFFFFF>%name</color>";
    public string UPDATED_CASE_NOTE_TEMPLATE = "Case Note Updated: <color=#FFFFFF>%name</color>";
    public string NEW_LINK_TEMPLATE = "New Link: <color=#FFFFFF>%name</color>";

    public string id;
    public NotificationBannerType type;

    [SerializeField]
    protected TextMeshProUGUI text;

    [SerializeField]
    protected Image icon;

    public Sprite characterSprite;
    public Sprite physicalSprite;
    public Sprite psychologicalSprite;

    protected UI_NotificationBannerPanel panel;

    protected Animator animator;

    /// <summary>
    /// Set by Show and cleared by Hide. Update advances the timer only while it is set.
    /// </summary>
    protected bool notificationActive;
    protected float notificationTimer;

    public bool NotificationActive
    {
        get => notificationActive;
    }

    /// <summary>
    /// Must run before Hide, Select or OnHideAnimFinished, which all call into panel. A missing
    /// Animator is tolerated; the animator calls are then skipped.
    /// </summary>
    public void Initialize(UI_NotificationBannerPanel panel)
    {
        this.panel = panel;
        animator = GetComponent<Animator>();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        if (animator)
        {
            animator.SetBool("Show", true);
        }
        notificationActive = true;

        // Reset so that showing the banner again restarts the full duration.
        notificationTimer = 0;
    }

    public void Hide()
    {
        if (animator)
        {
            animator.SetBool("Show", false);
        }
        notificationActive = false;

        panel.OnBannerHidden();
    }

    public void OnHideAnimFinished()
    {
        gameObject.SetActive(false);
        Destroy(gameObject);
        panel.OnBannerDestroyed();
    }

    public void Select(bool navigate)
    {
        panel.OnBannerSelected(this, navigate);
    }

    /// <summary>
    /// Kept so OnLanguageChange can fall back to it when no translation exists.
    /// </summary>
    private string descText;

    public void AssignData(NotificationBannerType type, string id, string descText, Sprite dataIcon, KnowledgeType dataType)
    {
        this.type = type;
        this.id = id;
        // A banner type not listed below keeps this empty template, so the banner text ends up
        // empty.
        string template = "";

        switch (type)
        {
            case NotificationBannerType.NewCaseNote:
            case NotificationBannerType.NewEvidenceBanner:
            case NotificationBannerType.NewPsychologyBanner:
                template = NEW_CASE_NOTE_TEMPLATE;
                break;
            case NotificationBannerType.UpdatedCaseNote:
                template = UPDATED_CASE_NOTE_TEMPLATE;
                break;
            case NotificationBannerType.NewLink:
                template = NEW_LINK_TEMPLATE;
                break;
        }

        this.descText = descText;
        // The key combines the current level name and the knowledge id. An empty result falls back
        // to descText.
        string name = I2.Loc.LocalizationManager.GetTranslation($"{GameManager.CurrentLevelName}/KNOWLEDGE_NAME_{id}");
        text.text = template.Replace("%name", string.IsNullOrEmpty(name) ? descText : name);

        // Only new-case-note banners show an icon, and Daemon knowledge shares the character
        // sprite.
        icon.gameObject.SetActive(type == NotificationBannerType.NewCaseNote);
        if (icon.gameObject.activeSelf)
        {
            switch (dataType)
            {
                case KnowledgeType.Character:
                case KnowledgeType.Daemon:
                    icon.overrideSprite = characterSprite;
                    break;

                case KnowledgeType.Physical:
                    icon.overrideSprite = physicalSprite;
                    break;

                case KnowledgeType.Psychological:
                    icon.overrideSprite = psychologicalSprite;
                    break;
            }
        }
    }

    public void OnLanguageChange()
    {
        // Repeats AssignData's template choice with the stored id and descText, so the text
        // follows the new language.
        string template = "";

        switch (type)
        {
            case NotificationBannerType.NewCaseNote:
            case NotificationBannerType.NewEvidenceBanner:
            case NotificationBannerType.NewPsychologyBanner:
                template = NEW_CASE_NOTE_TEMPLATE;
                break;
            case NotificationBannerType.UpdatedCaseNote:
                template = UPDATED_CASE_NOTE_TEMPLATE;
                break;
            case NotificationBannerType.NewLink:
                template = NEW_LINK_TEMPLATE;
                break;
        }

        string name = I2.Loc.LocalizationManager.GetTranslation($"{GameManager.CurrentLevelName}/KNOWLEDGE_NAME_{id}");
        text.text = template.Replace("%name", string.IsNullOrEmpty(name) ? descText : name);
    }

    private void Update()
    {
        if (!notificationActive)
            return;

        notificationTimer += Time.deltaTime;

        // Once five seconds have passed, the banner stays up while the panel blocks hiding. The
        // timer keeps growing, so the banner hides on the first frame the panel allows it.
        if (notificationTimer >= NOTIFICATION_DURATION)
        {
            if (!panel.allowBannerHiding)
                return;

            Hide();
        }
    }
}
