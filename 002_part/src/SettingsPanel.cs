/*
 * Drives the settings screen: three tabs switched by hovering their buttons, plus a set of
 * parameter controls, each a scrollbar, slider or dropdown keyed by its setting type. Values come
 * in through InitParameterOptions and UpdateParameter, which fill the controls. They go out
 * through OnValueChanged, which sends the control's current value to the settings controller.
 * Initialize must run before those calls, since it builds the lookup table they all index into.
 * Hiding the panel saves the settings and usually brings the title panel back.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using UnityEngine.Events;
using I2.Loc;

public class SettingsPanel : BasePanel
{
	[SerializeField] UI_HoverButton gameplayButton;
	[SerializeField] UI_HoverButton graphicsButton;
	[SerializeField] UI_HoverButton audioButton;

	[SerializeField] GameObject gameplayTab;
	[SerializeField] GameObject graphicsTab;
	[SerializeField] GameObject audioTab;

	[SerializeField] SettingParameter[] parameters;
    SettingsController sc;
    Dictionary<string, SettingParameter> parametersByType;
    LoadingPanel demoLoadingPanel;

    public override void Initialize() {

        id = "settings";
        base.Initialize();

        gameplayButton.onPointerEnter = OnGamePlayTab;
        graphicsButton.onPointerEnter = OnGraphicsTab;
        audioButton.onPointerEnter = OnAudioTab;

        // Keys are the enum names of each parameter's type, matching the string type argument of
        // the methods below; a type listed twice makes Add throw.
        parametersByType = new Dictionary<string, SettingParameter>();
        for(int i = 0; i < parameters.Length; i++) {
            parametersByType.Add(parameters[i].type.ToString(), parameters[i]);
        }
    }

    public override void AssignReferences(GameManager gm, UIManager uiManager) {
        base.AssignReferences(gm, uiManager);

        this.sc = gm.settingsController;
		demoLoadingPanel = uiManager.GetPanel(PanelGroupType.System, "demoLevelLoading") as LoadingPanel;
    }

    public override void Show() {
        base.Show();
        OnGamePlayTab();
    }

    public override void Hide() {
        base.Hide();
        // Outside demo builds the title panel always reopens; in a demo build it reopens only when
        // the demo loading panel exists and is hidden.
        if (!GameManager.BuildMode.Equals(BuildMode.DEMO) || (demoLoadingPanel && !demoLoadingPanel.IsVisible())) {
            var titlePanel = uiManager.GetPanel(PanelGroupType.System, "title");
            titlePanel.Show();
        }
        sc.Save();
    }

    public void InitParameterOptions(string type, string[] options, bool translate) {
        // The raw ids are kept in list order so a selected dropdown index can be mapped back to
        // its id in OnValueChanged and matched in UpdateParameter.
        parametersByType[type].dropdownIds = options;
        List<string> displayedOptions = new List<string>(options);
        if (translate) {
            for (int i = 0; i < displayedOptions.Count; i++) {
                // The shown label is looked up under the "UI/Settings/" prefix plus the id, then
                // upper-cased; the stored id is left as it was.
                displayedOptions[i] = LocalizationManager.GetTranslation("UI/Settings/" + options[i]).ToUpper();
            }
        }
        parametersByType[type].dropdown.ClearOptions();
        parametersByType[type].dropdown.AddOptions(displayedOptions);
    }

    public void UpdateParameter(string type, string value) {
		SettingParameter param = parametersByType[type];

		if (param.scrollbar) {
			// The value arrives as text on a 0 to 100 scale, so "75" shows as 75 and moves the
			// control to 0.75.
			param.value.text = string.Format("{0:0}", float.Parse(value));
            param.scrollbar.value = float.Parse(value) / 100;

        } else if (param.slider) {
			param.value.text = string.Format("{0:0}", float.Parse(value));
			param.slider.value = float.Parse(value) / 100;
		} else if (param.dropdown) {
            // Selects the first option whose stored id equals the value; with no match the current
            // selection stays.
            for (int i = 0; i < param.dropdown.options.Count; i++) {
                if (param.dropdownIds[i] == value) {
                    param.dropdown.value = i;
                    break;
                }
            }
        }
        parametersByType[type] = param;
    }

	public void OnValueChanged(string type) {
		SettingParameter param = parametersByType[type];

		if (param.scrollbar) {
        sc.OnValueChanged(param.type, param.scrollbar.value.ToString());
        return;
        } 
		
		if (param.slider) {
			sc.OnValueChanged(param.type, param.slider.value.ToString());
			return;
		} 
		
		if (param.dropdown) {
			// Sends the id behind the selected index, not the translated label.
			sc.OnValueChanged(param.type, param.dropdownIds[param.dropdown.value]);
		}
	}

	public void Apply() {
        sc.Save();
    }

    public void ResetToDefault() {
        sc.ResetToDefault();
    }

	void OnGamePlayTab() {
		gameplayTab.SetActive(true);
		graphicsTab.SetActive(false);
		audioTab.SetActive(false);
        ResetDropdowns();
	}

	void OnGraphicsTab() {
		gameplayTab.SetActive(false);
		graphicsTab.SetActive(true);
		audioTab.SetActive(false);
        ResetDropdowns();
    }

	void OnAudioTab() {
		gameplayTab.SetActive(false);
		graphicsTab.SetActive(false);
		audioTab.SetActive(true);
        ResetDropdowns();
    }

    /// <summary>
    /// Collapses any open dropdown list so it does not stay open when the tab changes.
    /// </summary>
    private void ResetDropdowns() {
        for (int i = 0; i < parameters.Length; i++) {
            if (parameters[i].dropdown) {
                parameters[i].dropdown.Hide();
            }
        }
    }

    [System.Serializable]
	public class SettingParameter
	{
		public SettingType type;
		public Scrollbar scrollbar;
		public Slider slider;
		public Dropdown dropdown;
		[HideInInspector] public string[] dropdownIds;
		public TextMeshProUGUI value;
	}
}
