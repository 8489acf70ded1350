/*
 * Feedback panel that shows the system cursor while enabled and, on submit, opens an external web
 * form in the browser and raises onSubmitted. It also keeps a path to a response page under the
 * temporary cache folder and can open it as a file URL. Upload completion only sets a static flag.
 * On the next frame, Update turns that flag into responseGenerated, which makes the open-response
 * button available and raises onSubmitted.
 */
using System;
using System.Net;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FeedbackForm : SingletonBehavior<FeedbackForm>
{
	public Text textArea;

	public UnityEvent onSubmitted;

	[Button("SubmitGoogleForm", "Submit", BindingFlags.Instance | BindingFlags.Public)]
	public ButtonCallback submitGoogleDoc;

	private const string webformUrl = "https://docs.google.com/forms/d/FEEDBACK_FORM_ID";

	private const string formUrl = "https://docs.google.com/forms/d/e/FEEDBACK_FORM_RESPONSE_ID/formResponse";

	private const string textAreaId = "entry.32374198";

	private const string sceneId = "entry.2091445044";

	private const string platformId = "entry.1799774735";

	private const string buildId = "entry.681696733";

	public string defaultSceneDescription = string.Empty;

	/// <summary>
	/// This is static because the completion handler is static and has no component instance to
	/// write to.
	/// </summary>
	private static bool justGotResponse;

	private static string responseFilePath = null;

	[Button("OpenResponse", "Open Response File", BindingFlags.Instance | BindingFlags.Public)]
	public ButtonCallback openResponse = new ButtonCallback(false);

	private static WebClient _formular;

	/// <summary>
	/// This property is write-only, and setting it true also counts as a submission for listeners
	/// of onSubmitted.
	/// </summary>
	private bool responseGenerated
	{
		set
		{
			openResponse.available = value;
			if (value)
			{
				onSubmitted.Invoke();
			}
		}
	}

	private static WebClient Formular
	{
		get
		{
			if (_formular == null)
			{
				_formular = new WebClient();
				_formular.UploadValuesCompleted += wc_UploadValuesCompleted;
				_formular.Headers.Add("Origin", "https://docs.google.com");
				_formular.Headers.Add("User-Agent", "Mozilla/5.0 (Windows; U; Windows NT 6.1; en-US) AppleWebKit/534.10 (KHTML, like Gecko) Chrome/8.0.552.224 Safari/534.10");
			}
			return _formular;
		}
	}

	private void OnValidate()
	{
		SetupResponsePath();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		SetupResponsePath();
		AnimatedCursor.SystemCursor(true);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		AnimatedCursor.SystemCursor(false);
	}

	/// <summary>
	/// Both children named InputField and Cancel must exist, since Find returns null for a missing
	/// child and calling gameObject on it throws.
	/// </summary>
	private void Awake()
	{
		transform.Find("InputField").gameObject.SetActive(false);
		transform.Find("Cancel").gameObject.SetActive(false);
	}

	private void Update()
	{
		if (justGotResponse)
		{
			responseGenerated = true;
			justGotResponse = false;
		}
	}

	private void SetupResponsePath()
	{
		// The path is rebuilt on validate and on enable because it is static and shared by every
		// instance.
		responseFilePath = Application.temporaryCachePath + "/FormResponse.html";
	}

	public void SubmitGoogleForm()
	{
		Application.OpenURL(webformUrl);
		onSubmitted.Invoke();
	}

	private static void wc_UploadValuesCompleted(object sender, UploadValuesCompletedEventArgs e)
	{
		justGotResponse = true;
	}

	public void OpenResponse()
	{
		string url = "file://" + string.Join("%20", responseFilePath.Split(' '));
		Application.OpenURL(url);
	}
}
