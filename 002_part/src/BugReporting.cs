/*
 * Collects Unity log messages into memory and into one of two alternating log files, and provides
 * an in-game bug report form that posts those logs, a screenshot and system details as a web form.
 * Awake makes the first instance the static Instance and starts logging. From then on OnLogMessage
 * numbers each distinct message and appends it to the in-memory list and the open file stream.
 * Update opens the form on the B key, which also pauses time, and OnGUI draws either the form or a
 * progress window. Submit starts a coroutine that closes the stream so it can read both files,
 * posts the form, reopens the stream and shows the result for two real-time seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.IO;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class BugReporting : MonoBehaviour
{
	#region Data

	/// <summary>
	/// Switched on by Open and off by Close.
	/// </summary>
	public GameObject invisibleBlocker;
	public GUISkin guiSkin;

	// GUI state
	private bool show = false;
	private string[] severitySelections = {"is a minor issue", "is an important issue", "prevents me from playing"};
	private int severityIndex = 0;
	/// <summary>
	/// While true, ShowUI draws only the progress window, even if show is also set.
	/// </summary>
	private bool showProgress = false;

	private string summary = "";
	private string description = "";
	private Vector2 scrollPosition = Vector2.zero;

	// Submission state
	private const string url = "https://bugreports.example/chronosight/send_report.php";
	/// <summary>
	/// Static so the progress window shows the latest result; reset at the start of each
	/// submission.
	/// </summary>
	private static string uploadResultMessage = "Sending...";

	private UnityWebRequest request = null;

	// Screenshot data
	private const int screenshotHeight = 360;

	// Log state
	private static List<string> logMessages = null;
	/// <summary>
	/// Filled only in debug builds by LogLive, holding at most the 25 newest messages.
	/// </summary>
	private static List<string> liveMessages = null;
	/// <summary>
	/// Number given to the next distinct log message; it only grows, since ClearLog leaves it as
	/// is.
	/// </summary>
	private static int messageIndex = 0;
	/// <summary>
	/// Maps message text plus stack trace to the number it was first logged under, so repeats can
	/// refer back to it.
	/// </summary>
	private static Dictionary<string,int> savedMessages = null;

	/// <summary>
	/// Set by StartLogging; the other of the two file names holds the previous run's log.
	/// </summary>
	private static string currentLogFilename = "";
	private static FileStream logFileStream = null;

	private const string fileName1 = "Log1.txt";
	private const string fileName2 = "Log2.txt";

	private const string defaultSummary = "[Example] I died randomly";
	private const string defaultDescription = "Please write here any steps you can think of for how you think this may have happened, or any information about where you went, strange things you did, etc.\n\nThank you so much for your help! :)";
    private const string uploadSuccessMessage = "Thank you for your help!";
    private const string uploadFailMessage = "Upload failed. Please try again.";

	// Data restrictions
	private const int maxSummaryLength = 50;
	private const int maxDescriptionLength = 350;
	/// <summary>
	/// RestrictLength counts UTF-16 characters, so an encoded attachment can exceed this many
	/// bytes.
	/// </summary>
	private const int maxLogLength = 5000000;

	#endregion

	#region Init

	public static BugReporting Instance { get; private set; }
	/// <summary>
	/// False until an instance has run Awake.
	/// </summary>
	public static bool Shown
    {
        get { return Instance != null && Instance.show; }
    }

	private void Awake()
	{
		// Only the first instance becomes Instance and resets the form; StartLogging also guards
		// itself, so logging is set up once per process.
		if (Instance == null)
		{
			Instance = this;
			StartLogging();

			ResetUI();
		}

		// The stream is static, so a later instance reuses an already open stream instead of
		// reopening the file.
		if (logFileStream == null)
        {
            logFileStream = File.Open(currentLogFilename, FileMode.Append, FileAccess.Write, FileShare.Read);
        }

        Debug.Log("BugReporting: started monitoring log messages. Outputting to file " + currentLogFilename);
	}

	#endregion

	#region GUI

	private void Update()
	{
        UpdateUI();
	}

	private void OnGUI()
	{
		GUI.skin = guiSkin;
		ShowUI();
	}

    private void UpdateUI()
    {
        // The key is ignored while the form is shown, in editing mode, or when GameManager
        // disallows reports.
        if (GameManager.AllowBugReports && GameManager.Mode != GameMode.Editing && Input.GetKeyDown(KeyCode.B) && !show)
        {
            // A focused InputField means the B press is typing, so the form stays closed.
            bool found = false;
            InputField[] fields = GameObject.FindObjectsOfType<InputField>();
            foreach (InputField field in fields)
            {
                if (field.isFocused)
                {
                    found = true;
                    Debug.Log("Found active inputField: " + field.gameObject.name);
                    break;
                }
            }

            if (!found)
            {
                Open();
            }
        }
    }

    /// <summary>
    /// Sets only the flag, leaving time scale and the blocker as they are; used to bring the form
    /// back after a failed upload.
    /// </summary>
    public void Show()
    {
        show = true;
        print("Open: " + show.ToString());
    }

	private void Open()
	{
	    show = true;
		invisibleBlocker.SetActive(true);
		// Zero pauses scaled time while the form is open; Close restores it to one.
		Time.timeScale = 0.0f;
	}

	private void Close()
	{
		show = false;
		invisibleBlocker.SetActive(false);
		Time.timeScale = 1.0f;
	}

	private void Refresh()
	{
		Time.timeScale = show ? 0 : 1;
	}

	private void ShowUI()
	{
		// The progress window takes precedence over the form while a submission runs.
		if (showProgress)
		{
			Vector2 center = new Vector2(Screen.width, Screen.height) / 2;
			Vector2 size = new Vector2(400, 146);
			GUILayout.BeginArea(new Rect(center - size/2, size), "Sending report", GUI.skin.GetStyle("Window"));
			GUILayout.BeginVertical();

			float progress = 0;
			if (request != null)
			{
				progress = request.uploadProgress;
			}
			GUILayout.HorizontalSlider(progress, 0, 1);
			GUILayout.Label(uploadResultMessage, GUI.skin.GetStyle("CenteredLabel"));

			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
		else if (show)
		{
			Vector2 center = new Vector2(Screen.width, Screen.height) / 2;
			Vector2 size = new Vector2(400, 600);
			GUILayout.BeginArea(new Rect(center - size/2, size), "Report a bug", GUI.skin.GetStyle("Window"));
			GUILayout.BeginVertical();

			// Over-limit text is allowed in the field but the counter turns red; Submit truncates
			// it.
			if (summary.Length > maxSummaryLength)
			{
				GUI.color = Color.red;
			}
			GUILayout.Label ("Summary (" + summary.Length + " / " + maxSummaryLength + ")");
			GUI.color = Color.white;
			summary = GUILayout.TextField(summary);

			GUILayout.Label ("The bug I'm reporting");
			// One column, so the three options stack vertically.
			severityIndex = GUILayout.SelectionGrid(severityIndex, severitySelections, 1, "Toggle");

			if (description.Length > maxDescriptionLength)
			{
				GUI.color = Color.red;
			}
			GUILayout.Label("Description (" + description.Length + " / " + maxDescriptionLength + ")");
			GUI.color = Color.white;
			scrollPosition = GUILayout.BeginScrollView(scrollPosition);
			description = GUILayout.TextArea(description);
			GUILayout.EndScrollView();

			GUILayout.Label ("A screenshot and logging information will be sent with the report.");

			GUILayout.BeginHorizontal ();
			if (GUILayout.Button ("Close"))
			{
				show = false;
				Close ();
			}
			if (GUILayout.Button ("Submit"))
			{
				// Submit only starts the coroutine; Close then hides the form and unpauses at
				// once, while the upload continues over later frames.
				Submit();
				Close ();
			}
			GUILayout.EndHorizontal();

			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
	}

	/// <summary>
	/// Runs at startup and after a successful upload only, so a failed upload keeps the user's
	/// text.
	/// </summary>
	private void ResetUI()
	{
		summary = defaultSummary;
		description = defaultDescription;
		severityIndex = 0;
	}

	#endregion

	#region Submit

	private void Submit()
	{
		StartCoroutine(SubmissionCoroutine());
	}

	private IEnumerator SubmissionCoroutine()
	{
		// Reset first so the progress window never shows the previous result; the end-of-frame
		// wait lets TakeScreenshot read a finished frame.
		uploadResultMessage = "Sending...";

		// Wait until rendering finished
		yield return new WaitForEndOfFrame();

		// Log stuff
		byte[] screenshot	= TakeScreenshot();
		string currentLog = "";
		string previousLog = "";
		try
		{
		    // Closing flushes buffered writes so the read below sees the whole current log; until
		    // reopening, new messages go only to memory.
		    if (logFileStream != null)
		    {
		        logFileStream.Close();
		        logFileStream.Dispose();
		        logFileStream = null;
		    }

            // The previous file is whichever of the two names is not current.
            string previousFilename = fileName1;
			if (currentLogFilename == fileName1)
			{
				previousFilename = fileName2;
			}

			if (File.Exists (currentLogFilename))
			{
				using (StreamReader reader = new StreamReader (currentLogFilename))
				{
					currentLog = reader.ReadToEnd();
				}
			}

			if (File.Exists (previousFilename))
			{
				using (StreamReader reader = new StreamReader (previousFilename))
				{
					previousLog = reader.ReadToEnd ();
				}
			}
		}
		catch (Exception e)
		{
			// A read failure still sends whatever was read; the other logs stay empty.
			Debug.LogError("Problem reading log files.\n" + e.Message);
		}

		// Set up the submission url
		WWWForm form = new WWWForm();
		form.AddField("summary", RestrictLength(summary, maxSummaryLength));
		form.AddField("description", "The bug I'm reporting " + severitySelections[severityIndex] + ".\n\n" + RestrictLength (description, maxDescriptionLength) + "\n\n" + GetStatusInfo());
		// Three log attachments: the in-memory log since startup, the current file and the
		// previous file, each cut to maxLogLength characters.
		form.AddBinaryData("log", Encoding.UTF8.GetBytes (RestrictLength(GetLog(), maxLogLength)));
		form.AddBinaryData("currentLogFile", Encoding.UTF8.GetBytes (RestrictLength(currentLog, maxLogLength)));
		form.AddBinaryData("previousLogFile", Encoding.UTF8.GetBytes (RestrictLength(previousLog, maxLogLength)));
		form.AddBinaryData("screenshot", screenshot);

        // Reopens the current file for appending so disk logging resumes before the upload wait.
        logFileStream = File.Open(currentLogFilename, FileMode.Append, FileAccess.Write);

        // Submit the request!
        request = UnityWebRequest.Post(url, form);
		showProgress = true;
		yield return request.SendWebRequest();

		bool success = true;
		if (request.isNetworkError || request.isHttpError)
		{
			success = false;
			uploadResultMessage = uploadFailMessage;
			Debug.LogError("[BugReporting] Submission failed: \n" + request.error);
		}
		else
		{
			// The form is reset only on success.
			ResetUI();
            uploadResultMessage = uploadSuccessMessage;
			Debug.Log("[BugReporting] Submission response: \nForm upload complete!");
		}

        // The result message stays visible for two real-time seconds before the panel hides.
        yield return new WaitForSecondsRealtime(2f);

        request.Dispose();
        // Nulled before showProgress is cleared; ShowUI checks for null and shows zero progress
        // instead.
        request = null;
		showProgress = false;
        if (!success)
        {
            // Brings the form back with the user's text unchanged so they can retry.
            Instance.Show();
        }
	}

	/// <summary>
	/// Keeps the first maxLength characters, e.g. "abcdef" with 4 gives "abcd"; shorter strings
	/// return unchanged.
	/// </summary>
	private string RestrictLength(string str, int maxLength)
	{
		if (str.Length > maxLength)
		{
			str = str.Substring (0, maxLength);
		}
		return str;
	}

	private string GetStatusInfo()
	{
        Version   version   = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
        DateTime  epoch     = new DateTime(2000,1,1,0,0,0);
        // Treats Build as days and Revision as two-second units after the epoch; e.g. Build 10 and
        // Revision 300 give epoch plus 10 days and 600 seconds.
        TimeSpan  span      = new TimeSpan(version.Build,0,0,version.Revision * 2);
        
        DateTime  buildDate = epoch.Add(span);

        string steamId = "Not running Steam.";

        return Application.productName + "\n"
                + Application.companyName + "\n"
				+ "  Built on: " + buildDate.ToString() + "\n"
                + "  Unity version: " + Application.unityVersion + "\n"
                + "  Game version: " + GameManager.Version + "\n"
				+ "  Steam ID: " + steamId + "\n"
				+ "\n"
				+ "Platform info\n"
				+ "  Operating system: " + SystemInfo.operatingSystem + "\n"
				+ "  Device model: " + SystemInfo.deviceModel + "\n"
				+ "  Device type: " + SystemInfo.deviceType + "\n"
				+ "  Device unique identifier: " + SystemInfo.deviceUniqueIdentifier + "\n"
				+ "  Processor count: " + SystemInfo.processorCount + "\n"
				+ "  Processor type: " + SystemInfo.processorType + "\n"
				+ "  Memory size: " + SystemInfo.systemMemorySize + "\n"
				+ "  Graphics device name: " + SystemInfo.graphicsDeviceName + "\n"
				+ "  Graphics device type: " + SystemInfo.graphicsDeviceType + "\n"
				+ "  Graphics device identifier: " + SystemInfo.graphicsDeviceID +"\n"
				+ "  Graphics device vendor: " + SystemInfo.graphicsDeviceVendor + "\n"
				+ "  Graphics device vendor id: " + SystemInfo.graphicsDeviceVendorID + "\n"
				+ "  Graphics memory size: " + SystemInfo.graphicsMemorySize + "\n"
				+ "  Graphics multi threaded: " + SystemInfo.graphicsMultiThreaded.ToString() + "\n"
				+ "  Graphics shader level: " + SystemInfo.graphicsShaderLevel + "\n";
	}

	/// <summary>
	/// Starts at each active root transform and recurses into children, joining all lines into one
	/// string.
	/// </summary>
	private string GetSceneState()
	{
		Transform[] transforms = FindObjectsOfType<Transform>();
		List<string> result = new List<string>();
		foreach (Transform transform in transforms)
		{
			if (transform.parent == null)
			{
				DumpGameObject(result, "", transform.gameObject);
			}
		}

		return string.Join("", result.ToArray());
	}

	/// <summary>
	/// Each level adds two spaces of indent for components and for child objects.
	/// </summary>
	private void DumpGameObject(List<string> output, string indent, GameObject gameObject)
	{
		output.Add(indent + "[GameObject] " + gameObject.name + "\n");

		Component[] components = gameObject.GetComponents<Component>();
		foreach (Component component in components)
		{
			DumpComponent(output, indent + "  ", component);
		}

		foreach (Transform child in gameObject.transform)
		{
			DumpGameObject(output, indent + "  ", child.gameObject);
		}
	}

	private void DumpComponent(List<string> output, string indent, Component component)
	{
		output.Add(indent + "[" + component.GetType().Name + "]\n");
		// GetFields without binding flags returns public fields only; a null value concatenates as
		// empty text.
		FieldInfo[] fields = component.GetType().GetFields();
		foreach (FieldInfo field in fields)
		{
			output.Add(indent + "  " + field.Name + ": " + field.GetValue(component) + "\n");
		}
	}

	private byte[] TakeScreenshot()
	{
		// Logic for downsampling to a good height using bilinear blending.
		Texture2D fullscreenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		// Copies the finished frame from the current render target into a full-size texture.
		fullscreenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		fullscreenShot.Apply();

		// Keeps the screen's aspect ratio, e.g. 1920x1080 gives 360*1920/1080 = 640; integer
		// division rounds down.
		int width = screenshotHeight * Screen.width / Screen.height;
		Texture2D screenshot = new Texture2D(width, screenshotHeight, TextureFormat.RGB24, false);
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < screenshotHeight; y++)
			{
				// Sampling at pixel centres ((x + 0.5) / width) lets GetPixelBilinear blend the
				// source pixels around each output pixel's centre.
				screenshot.SetPixel(x, y, fullscreenShot.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / screenshotHeight));
			}
		}

		screenshot.Apply();

		byte[] screenshotData = screenshot.EncodeToPNG();
		// Both textures are destroyed explicitly because Unity objects are not freed by garbage
		// collection alone.
		Destroy(fullscreenShot);
		Destroy(screenshot);

		return screenshotData;
	}

	#endregion

	#region Logging and console

	private static void StartLogging()
	{
		// logMessages starts null, so this setup and the log handler subscription happen once.
		if (logMessages == null)
		{
			logMessages = new List<string>();
			savedMessages = new Dictionary<string,int>();
			messageIndex = 0;
			Application.logMessageReceived += OnLogMessage;

			currentLogFilename = "";
			// A missing Log1.txt is used first, then a missing Log2.txt; otherwise the less
			// recently written file is reused, so the newer one survives as the previous log.
			if (!File.Exists(fileName1))
			{
				currentLogFilename = fileName1;
			}
			else if (!File.Exists(fileName2))
			{
				currentLogFilename = fileName2;
			}
			else if (File.GetLastWriteTime(fileName1) < File.GetLastWriteTime(fileName2))
			{
				currentLogFilename = fileName1;
			}
			else
			{
				currentLogFilename = fileName2;
			}
            // Deleted so Awake's append starts an empty file.
            File.Delete(currentLogFilename);
		}
	}

	private static string GetLog()
	{
		return string.Join("", logMessages.ToArray());
	}

	private static void ClearLog()
	{
		savedMessages.Clear();
		logMessages.Clear();
	}

    /// <summary>
    /// In debug builds keeps at most 25 entries, so a 26th drops the oldest; the warning is logged
    /// in every build.
    /// </summary>
    public static void LogLive(string message)
    {
        if (Debug.isDebugBuild)
    	{
    	    if (liveMessages == null)
    	    {
    	        liveMessages = new List<string>();
    	    }
    	    liveMessages.Add(message);
    	    while (liveMessages.Count > 25)
    	    {
    	    	liveMessages.RemoveAt (0);
    	    }
    	}
    	Debug.LogWarning("LogLive: " + message);
	}

	private static void OnLogMessage(string message, string stackTrace, LogType type)
	{
		string prefix = type.ToString() + " " + System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
		string core = message + "\n";
		if (!string.IsNullOrEmpty(stackTrace))
		{
			core += "Stack trace: " + stackTrace; // these start with newlines, so no need to add them manually.
		}

		// E.g. a new error becomes "##3 Error ..." with its stack trace; a later identical one
		// becomes "#3 Error ..." with the message only, and messageIndex stays at 4.
		if (savedMessages.ContainsKey(core))
		{
			// This is a repeat! Find the index of the existing message.
			string output = "#" + savedMessages[core] + " " + prefix + "\n" + message + "\n";
			logMessages.Add(output);
            if (logFileStream != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(output);
                logFileStream.Write(bytes, 0, bytes.Length);
            }
		}
		else
		{
			savedMessages[core] = messageIndex;
            string output = "##" + messageIndex + " " + prefix + "\n" + core;
			logMessages.Add(output);
			++messageIndex;
            if (logFileStream != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(output);
                logFileStream.Write(bytes, 0, bytes.Length);
            }
		}
        if (logFileStream != null)
        {
            // "\n".Length is 1, matching the single UTF-8 byte of a newline.
            logFileStream.Write(Encoding.UTF8.GetBytes("\n"), 0, "\n".Length);
        }

        // A blank line separates entries in memory and on disk.
        logMessages.Add("\n");
	}

    #endregion

    /// <summary>
    /// Releases the static stream's file handle when this object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if (logFileStream != null)
        {
            logFileStream.Close();
            logFileStream = null;
        }
    }

}
