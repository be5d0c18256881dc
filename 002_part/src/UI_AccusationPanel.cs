using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using I2.Loc;


/// <summary>
/// Handles player accusation interface
/// </summary>
public class UI_AccusationPanel : BasePanel {

    /// <summary>
    /// Height of the accusation panel for single responses
    /// </summary>
    public const float SINGLE_RESPONSE_HEIGHT = 260f;

    /// <summary>
    /// Height of the accusation panel for multiple responses
    /// </summary>
    public const float MULTI_RESPONSE_HEIGHT = 320f;

    /// <summary>
    /// Y position for the first button in multi response mode
    /// </summary>
    protected const float MULTI_RESPONSE_BUTTON_0_POS = 35f;
    /// <summary>
    /// Y position for the second button in multi response mode
    /// </summary>
    protected const float MULTI_RESPONSE_BUTTON_1_POS = -35f;

    /// <summary>
    /// Trigger for opportunity Tooltip
    /// </summary>
    [SerializeField]
    protected UI_TooltipTrigger[] tooltipTriggers;

    /// <summary>
    /// Sprite used for hoverable elements when they are not completed
    /// </summary>
    [SerializeField]
    private Sprite sectionIncompleteSprite;
    /// <summary>
    /// Sprite used for hoverable elements when they are not completed and hovered over
    /// </summary>
    [SerializeField]
    private Sprite sectionIncompleteHoverSprite;
    /// <summary>
    /// Sprite used for hoverable elements when they are not completed and pressed
    /// </summary>
    [SerializeField]
    private Sprite sectionIncompletePressSprite;
    /// <summary>
    /// Sprite used for hoverable elements when they are not completed and disabled
    /// </summary>
    [SerializeField]
    private Sprite sectionIncompleteDisabledSprite;
    /// <summary>
    /// Sprite used for hoverable elements when they are completed
    /// </summary>
    [SerializeField]
    private Sprite sectionCompleteSprite;
    /// <summary>
    /// Sprite used for hoverable elements when they are completed and hovered over
    /// </summary>
    [SerializeField]
    private Sprite sectionCompleteHoverSprite;
    /// <summary>
    /// Sprite used for hoverable elements when they are completed and pressed
    /// </summary>
    [SerializeField]
    private Sprite sectionCompletePressSprite;
    /// <summary>
    /// Sprite used for section backgrounds when incomplete
    /// </summary>
    [SerializeField]
    private Sprite categoryIncompleteSprite;
    /// <summary>
    /// Sprite used for section backgrounds when completed
    /// </summary>
    [SerializeField]
    private Sprite categoryCompleteSprite;

    /// <summary>
    /// Background for opportunity text
    /// </summary>
    [SerializeField]
    private Image opportunityBG;
    /// <summary>
    /// Text displaying opportunity description
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI opportunityText;
    /// <summary>
    /// Buttons for opportunity description
    /// </summary>
    [SerializeField]
    private Button[] opportunityButtons;

    /// <summary>
    /// Background for means text
    /// </summary>
    [SerializeField]
    private Image meansBG;
    /// <summary>
    /// Text displaying means description
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI meansText;
    /// <summary>
    /// Buttons for means description
    /// </summary>
    [SerializeField]
    private Button[] meansButtons;

    /// <summary>
    /// Background for motive text
    /// </summary>
    [SerializeField]
    private Image motiveBG;
    /// <summary>
    /// Text displaying motive description
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI motiveText;
    /// <summary>
    /// Buttons for motive description
    /// </summary>
    [SerializeField]
    private Button[] motiveButtons;

    /// <summary>
    /// A button that unlocks when all sections are finished.
    /// Leads to confirmation of the player's decision
    /// </summary>
    [SerializeField]
    private Button accuseButton;
    /// <summary>
    /// Text of <see cref="accuseButton"/>
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI accuseButtonText;

    /// <summary>
    /// Colour of descriptor text when that section has not been completed
    /// </summary>
    private Color categoryIncompleteTextColour = new Color32(214, 182, 156, 255);
    /// <summary>
    /// Colour of descriptor text when that section has been completed
    /// </summary>
    private Color categoryCompleteTextColour = Color.white;
    /// <summary>
    /// Colour of accusation text when all sections have been completed
    /// </summary>
    private Color accusationAvailableColour = new Color32(214, 182, 156, 255);
    /// <summary>
    /// Colour of accusation text when not all sections have been completed
    /// </summary>
    private Color accusationNotAvailableColour = Color.grey;

    /// <summary>
    /// Tutorial controller
    /// </summary>
    private TutorialController tutorialController;
    /// <summary>
    /// Interrogation controller
    /// </summary>
    private InterrogationController interrogationController;
    /// <summary>
    /// Dialogue panel reference
    /// </summary>
    private UI_DialoguePanel dp;
    /// <summary>
    /// Knowledge description panel reference
    /// </summary>
    private UI_KnowledgeDescriptionPanel kdp;
    /// <summary>
    /// Most recent player solution data
    /// </summary>
    private PlayerSolutionData playerSolution;
    /// <summary>
    /// Schedule panel reference
    /// </summary>
    private UI_SchedulePanel schp;

    /// <summary>
    /// Sets up the tooltip triggers
    /// </summary>
    public override void Initialize() {
        base.Initialize();

        // Each trigger uses its GameObject name as its tooltip id, so these names must follow the
        // id format parsed in OnTooltipTriggered.
        for (int i = 0; i < tooltipTriggers.Length; i++) {
            // Set up tooltips
            tooltipTriggers[i].Initialize(tooltipTriggers[i].name, this, TooltipType.Generic);
        }
    }

    /// <summary>
    /// Gets references to required components
    /// </summary>
    /// <param name="gm">Gamemanager reference</param>
    /// <param name="uiManager">UI Manager reference</param>
    public override void AssignReferences(GameManager gm, UIManager uiManager) {
        base.AssignReferences(gm, uiManager);

        tutorialController = gm.tutorialController;
        interrogationController = gm.interrogationController;

        // The lookups use the panels' registered names in the HUD group. A missing or mistyped
        // panel leaves the reference null.
        dp = uiManager.GetPanel(PanelGroupType.HUD, "dialogue") as UI_DialoguePanel;
        kdp = uiManager.GetPanel(PanelGroupType.HUD, "knowledgeDescription") as UI_KnowledgeDescriptionPanel;
        schp = uiManager.GetPanel(PanelGroupType.HUD, "schedule") as UI_SchedulePanel;
    }

    /// <summary>
    /// Shows this panel
    /// </summary>
    public override void Show() {
        // Make base panel visible
        base.Show();

        // Hide KDP if necessary
        if (kdp)
            kdp.Hide();

        // Prevent switching testimony while accusing
        schp.AllowSwitchTestimony(false);
    }

    /// <summary>
    /// Sets this panel in the multi or single response layout
    /// </summary>
    /// <param name="multiResponse">True if it is a multiple response panel</param>
    /// <param name="accusationSuccessful">True if a player can make an accusation</param>
    public void SetLayoutMode(bool multiResponse, bool accusationSuccessful) {
        // Change panel size based on layout
        rect.sizeDelta = new Vector2(rect.sizeDelta.x,
            multiResponse ? MULTI_RESPONSE_HEIGHT : SINGLE_RESPONSE_HEIGHT);

        // Figure out if accuse button is interactable
        accuseButton.interactable = accusationSuccessful;
    }

    /// <summary>
    /// Called when the accusation UI is updated. Update what buttons are/can be interactable here
    /// </summary>
    /// <param name="solutionCorrectness">3D array representing which parts of the solution are correct</param>
    /// <param name="playerSolution">Player solution data</param>
    /// <param name="accusationSuccessful">True if the accusation is successful</param>
    public void OnAccusationUpdated(bool[][] solutionCorrectness, PlayerSolutionData playerSolution, bool accusationSuccessful) {

        // Store solution for tooltips
        this.playerSolution = playerSolution;

        // Represents one of the three d sections
        bool[] solutions;

        // Represents one of the three locID lists
        List<string> solutionEntry;

        // Represents buttons for each sub category
        Button[] gridButtons;

        // Represents descriptor text
        TextMeshProUGUI text;

        // Represents Background sprite
        Image bg;

        // Update each for layout
        for (int i = 0; i < 3; i++) {
            // Figure out what gets updated
            switch (i) {
                // solutionCorrectness must hold at least three arrays, in the order opportunity,
                // means, motive. The same order selects the matching locID list, buttons,
                // background and text.
                case 0:
                    // Update opportunity section states
                    solutions = solutionCorrectness[0];
                    solutionEntry = playerSolution.opportunity.locIDs;
                    gridButtons = opportunityButtons;
                    bg = opportunityBG;
                    text = opportunityText;
                    break;
                case 1:
                    // update means section states
                    solutions = solutionCorrectness[1];
                    solutionEntry = playerSolution.means.locIDs;
                    gridButtons = meansButtons;
                    bg = meansBG;
                    text = meansText;
                    break;
                default:
                    // Update motive section states
                    solutions = solutionCorrectness[2];
                    solutionEntry = playerSolution.motive.locIDs;
                    gridButtons = motiveButtons;
                    bg = motiveBG;
                    text = motiveText;
                    break;
            }

            // Each section is processed in full, so sections never share state.
            ProcessAccusationButtonStates(solutions, solutionEntry, gridButtons, bg, text);
        }

        // Handle tutorial specific gameplay
        if (tutorialController.HasCompleted(TutorialModule.Accusation_Interrupt)
            && !tutorialController.HasCompleted(TutorialModule.Accusation_Complete)) {

            // Runs only after the interrupt step is done and before the accusation tutorial is
            // done. During that window each first button is usable only while its own tutorial
            // step is active, which overrides the ordering set above.
            opportunityButtons[0].interactable = tutorialController.IsActiveModule(TutorialModule.Accusation_OpportunityStart);
            meansButtons[0].interactable = tutorialController.IsActiveModule(TutorialModule.Accusation_MeansStart);
            motiveButtons[0].interactable = tutorialController.IsActiveModule(TutorialModule.Accusation_MotiveStart);
        }

        // Figure out if accuse button is interactable
        accuseButton.interactable = accusationSuccessful;
        // And figure out the colour of the text
        accuseButtonText.color = accusationSuccessful
            ? accusationAvailableColour : accusationNotAvailableColour;
    }

    /// <summary>
    /// Process button states for accusation index
    /// </summary>
    /// <param name="solutions">Array of bools representing which sections are correct</param>
    /// <param name="locIDs">A list of locIDs for text to display for each index</param>
    /// <param name="buttons">The buttons corresponding to each index</param>
    /// <param name="bg">The background sprite</param>
    /// <param name="text">The sectio descriptor text</param>
    private void ProcessAccusationButtonStates(bool[] solutions, List<string> locIDs,
        Button[] buttons, Image bg, TextMeshProUGUI text) {

        // These are assigned on every pass of the loop below. The initial values are never read.
        bool interactable = false;
        bool isCorrect = false;

        // Starts true and is ANDed with each part, so a category is complete only when every part
        // is correct. An empty solutions array leaves it true and marks the category complete.
        bool categoryComplete = true;

        // Figure out appropriate button states for each button
        for (int g = 0; g < solutions.Length; g++) {

            // Activate button
            buttons[g].gameObject.SetActive(true);    

            // Determine interactability
            interactable = g == 0 || solutions[g - 1];
            // Determine if it's correct
            isCorrect = solutions[g];

            // Determine if category is complete
            categoryComplete &= isCorrect;

            // Set interactability
            buttons[g].interactable = interactable;

            // Set button sprite
            buttons[g].image.sprite = isCorrect ? sectionCompleteSprite : sectionIncompleteSprite;

            // Update sprite states
            SpriteState spriteState = buttons[g].spriteState;
            // Sprite states are copied out, changed and assigned back, because SpriteState is a
            // struct.
            spriteState.highlightedSprite = isCorrect ? sectionCompleteHoverSprite : sectionIncompleteHoverSprite;
            spriteState.pressedSprite = isCorrect ? sectionCompletePressSprite : sectionIncompletePressSprite;
            // A correct part that gets disabled keeps the plain complete sprite, because there is
            // no separate complete-disabled sprite.
            spriteState.disabledSprite = isCorrect ? sectionCompleteSprite : sectionIncompleteDisabledSprite;
            buttons[g].spriteState = spriteState;

            // Snapback button size
            buttons[g].image.SetNativeSize();
        }

        // Disable other buttons in there
        for (int g = solutions.Length; g < buttons.Length; g ++) {
            buttons[g].gameObject.SetActive(false);
        }

        // If multiresponse, put buttons in appropriate position. Otherwise set to zero
        if (solutions.Length == 2) {
            buttons[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, MULTI_RESPONSE_BUTTON_0_POS);
            buttons[1].GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, MULTI_RESPONSE_BUTTON_1_POS);
        }
        else {
            // Needs at least one button in the array, even when solutions is empty.
            buttons[0].GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }

        // Set backround to appropriate value
        bg.sprite = categoryComplete ? categoryCompleteSprite : categoryIncompleteSprite;
        // Snapback background size
        bg.SetNativeSize();

        // Colour the appropriate descriptor text
        text.color = categoryComplete ? categoryCompleteTextColour : categoryIncompleteTextColour;
    }

    /// <summary>
    /// Starts to accuse testimony with means
    /// </summary>
    /// <param name="index">Index to start accusing from</param>
    public void StartPresentingMeans(int index) {
        // The index is stored before the mode and the selection callback, so
        // OnAccusationTypeSelected sees the index that was chosen.
        interrogationController.PlayerSolution.means.index = index;
        interrogationController.AccusationMode = AccusationMode.Means;
        interrogationController.OnAccusationTypeSelected();
    }

    /// <summary>
    /// Starts to accuse testimony with opportunity
    /// </summary>
    /// <param name="index">Index to start accusing from</param>
    public void StartPresentingOpportunity(int index) {
        // The index is stored before the selection callback runs.
        interrogationController.PlayerSolution.opportunity.index = index;
        interrogationController.AccusationMode = AccusationMode.Opportunity;
        interrogationController.OnAccusationTypeSelected();
    }

    /// <summary>
    /// Starts to accuse testimony with motive
    /// </summary>
    /// <param name="index">Index to start accusing from</param>
    public void StartPresentingMotive(int index) {
        // The index is stored before the selection callback runs.
        interrogationController.PlayerSolution.motive.index = index;
        interrogationController.AccusationMode = AccusationMode.Motive;
        interrogationController.OnAccusationTypeSelected();
    }

    /// <summary>
    /// Handles when the accuse button is triggered 
    /// and checks if the player is correct or not
    /// </summary>
    public void FinishAccusation() {

        // Validate solution
        interrogationController.ValidateSolution();

        // Hide this panel
        Hide();

        // This runs after Hide so the dialogue panel refreshes against the closed panel state.
        dp.UpdateUIState();
    }

    /// <summary>
    /// Cancels the accusation and returns to normal mode
    /// </summary>
    public void CancelAccusation() {
        // reset modes
        interrogationController.AccusationMode = AccusationMode.Suspect;
        // The mode is set to Suspect before ResetMode is called.
        interrogationController.ResetMode();

        // Hide self
        Hide();

        // Testimony switching is turned off in Show and turned back on only here on cancel.
        dp.UpdateUIState();

        // Allow switching testimony again
        schp.AllowSwitchTestimony(true);
    }

    /// <summary>
    /// Triggers Generic Tooltip Text
    /// </summary>
    /// <param name="id">id of the tooltip</param>
    /// <param name="pos">Relevant position of the tooltip</param>
    /// <param name="pivot">The pivot of the tooltip</param>
    public override void OnTooltipTriggered(string id, Vector2 pos, Vector2 pivot) {

        // Set split
        string[] split = id.Split('_');

        // IDs are expected as "<category>_<position>", for example "means_1", which shows the
        // second means locID.
        if (split.Length < 2) {
            Debug.LogError("Accusation Tooltip Failed: Invalid ID");
            return;
        }

        // Basic translation match
        string translation = "";

        // Get value to represent position of value
        int position = int.Parse(split[1]);

        // Parse out type of value
        PlayerSolutionEntry entry = null;
        // The category match ignores case. An unmatched category leaves entry null.
        switch (split[0].ToLower()) {
            case "opportunity":
                entry = playerSolution.opportunity;
                break;
            case "means":
                entry = playerSolution.means;
                break;
            case "motive":
                entry = playerSolution.motive;
                break;
        }

        // Make sure this is a valid entry
        if (entry.locIDs.Count > position) {

            // Build translation
            translation = LocalizationManager.GetTranslation(entry.locIDs[position]);

            // Trigger tooltip manager
            uiManager.ShowAccusationTooltip(translation, pos, pivot);
        }

    }

}
