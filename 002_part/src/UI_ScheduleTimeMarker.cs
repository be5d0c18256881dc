using UnityEngine;
using UnityEngine.UI;

/* This class controls the individual time maker row that appears above/below the Schedule Panel during playback/editting */
public class UI_ScheduleTimeMarker : MonoBehaviour 
{
	[SerializeField] Text timeText;                   /* Chosen if the game uses the original Legacy Text component */
	[SerializeField] TMPro.TextMeshProUGUI timeTextTMPro; /* Chosen if the game uses the newer TextMeshPRO component */

    /// <summary>
    /// Holds the hour after 12H conversion; only AssignWorldTimeText writes it, and midnight shows
    /// as 12.
    /// </summary>
    int displayHour;																													// what hour to show the time dispplay as, so we can convert 0-12 and 13-23
    /// <summary>
    /// Engine times are floats built by repeated addition, so two fixed decimals hide drift, e.g.
    /// 10.899999 shows as 10.90.
    /// </summary>
    const string ENGINE_TIME_FORMAT = "0.00";																							// stops displaying as 10.89999999999999 and instead 10.90 since we only tick at those times
    /// <summary>
    /// Used for the extra leading marker a row adds ahead of its generated markers; it writes both
    /// text components if both are assigned.
    /// </summary>
    public void AssignStartText() {                                             /* Clears the time text from being showing anything and just show the text "Start" */
        if (timeText)      { timeText.text = "Start"; }															// if we have the deiged time text, set it 
        if (timeTextTMPro) { timeTextTMPro.text = "Start"; }                                                           // if we have the newer, improved time text, set that instead
        name = "Start";                                                                   // set the GameObject name to be "Start"
    }
    /// <summary>
    /// Both text components get the same string, so a prefab may carry either one or both.
    /// </summary>
    public void AssignEngineTimeText(float time) {                                          /* Replaces the time text with a enigne time based time value */
        if (timeText)      { timeText.text = time.ToString(ENGINE_TIME_FORMAT); }                 // if we have the design time text, set it 
        if (timeTextTMPro) { timeTextTMPro.text = time.ToString(ENGINE_TIME_FORMAT); }            // if we have the newer, improved time text, set that instead
        name = "Time Marker: " + time.ToString(ENGINE_TIME_FORMAT);                               // set the GameObject name to specify what time it represents
    }
    /// <summary>
    /// Unlike the engine-time path, only one text component is written here: legacy Text wins when
    /// both are assigned.
    /// </summary>
    public void AssignWorldTimeText(int hour, int minutes, bool isStartTime = false) {          /* Sets the time text to be 12H formatted time */
        string text = "";																// the text

        displayHour = hour;
		// Hours 13 and up are reduced, so 13 becomes 1 and 23 becomes 11, while 12 stays 12 and 0
		// becomes 12.
		if(hour > 12) { displayHour -= 12; }											// if the hour is above 12, we should lower it so it's 12H formatted, basically 24H minus 12
		if(displayHour == 0) { displayHour = 12; }

        // Use a custom format that makes single-digit minutes show up as two-digits (i.e. add the "0" if it's less than 10, otherwise it wouldn't display, it'd look like 9:4 instead of 9:04)
        text = displayHour + ":";
        // Pads single-digit minutes only; hours are never padded, so 9:05 stays 9:05 rather than
        // 09:05.
        if (minutes < 10) { text += "0"; }
        text += minutes;

        name = "Time Marker: " + text;                                                      										// set the GameObject name to specify what time it represents
        if (timeText) { 																											// If we can show times using the legacy text component
			timeText.text = text;																									// set the text
            if (isStartTime) {
                // Mirrors the TMPro branch below: the first marker is nudged 5 units right of its
                // line, all others 5 units left.
                timeText.rectTransform.anchoredPosition = new Vector2(5, timeText.rectTransform.anchoredPosition.y);
            } else {
                timeText.rectTransform.anchoredPosition = new Vector2(-5, timeText.rectTransform.anchoredPosition.y);
            }
            
        }
        else if (timeTextTMPro) { 																							        // or if we're using the new shiny text
			timeTextTMPro.text = text;   																							// set the text
			
			if(isStartTime) {					
				timeTextTMPro.rectTransform.anchoredPosition = new Vector2(5, timeTextTMPro.rectTransform.anchoredPosition.y);   // makes the first text start over to the right a bit so it doesnt display the start text exactly on top of the start line
			}
			else {
				timeTextTMPro.rectTransform.anchoredPosition = new Vector2(-5, timeTextTMPro.rectTransform.anchoredPosition.y); // makes the rest of the text properly end over left so it doesnt overflow over the end time
			}
        }
    }
    /// <summary>
    /// Only one component is toggled, legacy first, matching the precedence in AssignWorldTimeText.
    /// </summary>
    public void EnableTimeText(bool enable) {                                                               /* Show/Hide the time text */
        if (timeText) { timeText.enabled = enable; }																		// if we have the legacy/design text component, enable/disable it so it's shown/hidden based on if they want it on or not
        else if (timeTextTMPro) { timeTextTMPro.enabled = enable; }															// if we have the newer text compononet, enable/disable it so it's shown/hidden based on if they want it on or not
    }	
    /// <summary>
    /// Callers pass the inverse of the row's zoom, so with the row scaled by 2 this gets 0.5 and
    /// the text keeps its width on screen.
    /// </summary>
    public void ScaleTimeText(float z) {                                                                    /* Keeps the time text from being squished as the zoom factor changes */
        if (timeText) { timeText.rectTransform.localScale = new Vector3(z, 1f, 1f); }									// If it's the legacy/designtext, we can apply the inverse scale to it so it maintains its normal look

        else if (timeTextTMPro) { timeTextTMPro.rectTransform.localScale = new Vector3(z, 1f, 1f); }					// If it's the newer font, we can do the same thing
    }
}
