/*
 * Sign-up prompt that clears its input on Show and relabels the button from "Skip" to "OK" once
 * the text changes. On submit it appends the text as a line to subscriptions.txt, one folder above
 * Application.dataPath, and then hides.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_TextOutputter : BasePanel
{
    [SerializeField]
    protected TMP_InputField inputField;
    [SerializeField]
    protected TextMeshProUGUI buttonText;
    [SerializeField]
    protected GameObject signUpGroup;
    public override void Show()
    {
        base.Show();
        inputField.text = "";
        buttonText.text = "Skip";
    }
    public void OnValueChanged()
    {
        buttonText.text = "OK";
    }
    public void OnTextInputEndEdit()
    {
        print("OnTextInputEndEdit");
        // End-edit also fires when focus is lost, so only a Return or keypad Enter pressed this
        // frame submits.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            OnTextInputSubmit();
        }
    }
    public void OnTextInputSubmit()
    {
        print("OnTextInputSubmit " +  inputField.text);

        File.AppendAllText(Application.dataPath + "/../subscriptions.txt", inputField.text + System.Environment.NewLine);
        Done();
    }
    public void Done()
    {
        Debug.Log("Text Input complete!");
        Hide();
    }
}
