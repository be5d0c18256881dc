/*
 * Runs the screen shown while a level loads. ShowForSpecificLevel fills in the lore text and
 * illustration for a level, then shows the panel with only the progress bar active. While the
 * panel is visible, Update copies the scene controller's loading value into the bar each frame.
 * OnLoadingComplete then swaps the bar for the continue, settings and exit buttons.
 * AssignReferences has to run before the panel is shown, because Update reads the scene controller
 * and the continue and settings handlers use panels looked up there.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : BasePanel
{
    [SerializeField]
    private Camera uiCam;
    [SerializeField]
    private TextMeshProUGUI loadingText;
    [SerializeField]
    private TextMeshProUGUI loreText;
    [SerializeField]
    private GameObject continueButton;
    [SerializeField]
    private GameObject settingsButton;
    [SerializeField]
    private GameObject exitButton;

    [SerializeField] private StaticLevelLoadTextData levelLoadTextData;

    [SerializeField] private GameObject loadingBarObject;
    [SerializeField] private Image loadingBar;
    [SerializeField] private Image illustration;

    private SceneController sc;

    [SerializeField] private UI_DemoLorePanel demoLorePanel;

    private SettingsPanel settingsPanel;

    /// <summary>
    /// Anchored position the illustration had at Initialize. It is restored whenever a level's data
    /// gives no position of its own.
    /// </summary>
    private Vector2 illustrationOrigPos;

    public override void Initialize()
    {
        base.Initialize();
        if (illustration)
        {
            // Captured once, before any level moves the illustration, so it holds the layout's
            // default placement.
            illustrationOrigPos = illustration.rectTransform.anchoredPosition;
        }
    }

    public override void AssignReferences(GameManager gm, UIManager uiManager)
    {
        base.AssignReferences(gm, uiManager);
        sc = gm.sceneController;

        demoLorePanel = uiManager.GetPanel(PanelGroupType.System, "demolore") as UI_DemoLorePanel;
        settingsPanel = uiManager.GetPanel(PanelGroupType.System, "settings") as SettingsPanel;
    }

    public override void Show()
    {
        base.Show();
        // Puts the panel in its loading state: bar on, buttons off. The exit and settings buttons
        // are optional references and are skipped when unassigned.
        loadingBarObject.SetActive(true);
        continueButton.SetActive(false);

        if (exitButton)
        {
            exitButton.SetActive(false);
        }

        if (settingsButton)
        {
            settingsButton.SetActive(false);
        }
    }

    public void ShowForSpecificLevel(string levelName)
    {
        // Text and image are set before Show, so the panel never appears with the previous level's
        // content.
        UpdateLoreText(levelName);
        UpdateImage(levelName);
        loadingText.enabled = true;
        loreText.enabled = true;
        Show();
    }

    public void OnLoadingComplete()
    {
        // Reverses Show's button state. The bar goes away, and the player can continue, open
        // settings or quit.
        loadingText.enabled = false;
        continueButton.SetActive(true);
        loadingBarObject.SetActive(false);

        if (exitButton)
        {
            exitButton.SetActive(true);
        }

        if (settingsButton)
        {
            settingsButton.SetActive(true);
        }
    }

    public void OnContinuePressed()
    {
        // Depth-only clearing stops the UI camera from painting a solid background over the scene
        // once the panel is gone.
        uiCam.clearFlags = CameraClearFlags.Depth;
        Hide();

        // Demo
        if (GameManager.BuildMode == BuildMode.DEMO)
        {
            // In demo builds the lore text just shown goes to the demo lore panel, and the level
            // start is not triggered from here.
            demoLorePanel.Show(loreText.text);
            return;
        }
        // Demo end

        uiManager.OnLevelStart();
    }

    public void OnSettingsPressed()
    {
        if (settingsPanel)
        {
            settingsPanel.Show();
        }
    }

    public void OnQuitPressed()
    {
        Application.Quit();
    }


    /// <summary>
    /// Image.fillAmount is clamped by Unity to 0..1, so the scene controller's value is used
    /// directly as the filled fraction of the bar.
    /// </summary>
    private void Update()
    {
        if (!IsVisible())
            return;

        // Handle progress bar
        loadingBar.fillAmount = sc.GetLoadingPercentage();
    }

    public void OnLanguageChange()
    {
        // No level name is passed, so the text is fetched again for GameManager.CurrentLevelName
        // in the new language. The illustration is left unchanged.
        UpdateLoreText();
    }

    private void UpdateLoreText(string levelName = "")
    {
        // A null or empty name falls back to the current level, which is how OnLanguageChange
        // refreshes without knowing the name.
        if (string.IsNullOrEmpty(levelName))
        {
            levelName = GameManager.CurrentLevelName;
        }

        this.loreText.text = levelLoadTextData.GetLevelLoadText(levelName);
    }

    private void UpdateImage(string levelName = "")
    {
        if (string.IsNullOrEmpty(levelName))
        {
            levelName = GameManager.CurrentLevelName;
        }

        if (illustration)
        {
            Vector2 illustrationPos;
            illustration.overrideSprite = levelLoadTextData.GetLevelLoadIllustration(levelName, out illustrationPos);
            // Resizes the rect to the sprite's pixel size, so illustrations of different sizes
            // keep their proportions.
            illustration.SetNativeSize();
            // Vector2.zero means no position was given. A level therefore cannot place its
            // illustration exactly at the origin, because that value restores the original
            // position instead.
            if (illustrationPos != Vector2.zero)
            {
                illustration.rectTransform.anchoredPosition = illustrationPos;
            }
            else
            {
                illustration.rectTransform.anchoredPosition = illustrationOrigPos;
            }
        }
    }
}
