using System.IO;
using UnityEngine;

/// <summary>
/// Shares a text with a screenshot through Android's share sheet. Share starts it; Update drives
/// it through Waiting_For_Screenshot and Sharing to Done, and the Update after Done returns to
/// Idle.
/// </summary>
public class SocialManager_Android : SocialManager
{
	/// <summary> seconds to wait for the screenshot's file before sharing is given up </summary>
	private const float _screenshotTimeout = 10f;

	public override void Share(string text, string screenshotName, SocialManagerMode mode)
	{
		_text = text;
		_screenshotName = screenshotName;
		_mode = mode;
		_progress = 0;

		CreateProgressIndicator();
		ShowProgressIndicator();

		if (mode == SocialManagerMode.Make_New_Screenshot)
		{
			// An old file would pass for the new screenshot, which the engine writes later on.
			if (File.Exists(GetScreenshotPath()))
			{
				File.Delete(GetScreenshotPath());
			}

			Application.CaptureScreenshot(screenshotName);
		}

		_state = SocialManagerStates.Waiting_For_Screenshot;
	}

	public override void Update(float time)
	{
		switch (_state)
		{
			case SocialManagerStates.Waiting_For_Screenshot:
				_progress += time;

				if (File.Exists(GetScreenshotPath()))
				{
					_state = SocialManagerStates.Sharing;
				}
				else if (_progress >= _screenshotTimeout)
				{
					Debug.Log("Sharing given up: no screenshot at " + GetScreenshotPath());
					HideProgressIndicator();
					_state = SocialManagerStates.Done;
				}
				break;

			case SocialManagerStates.Sharing:
				ShowShareSheet();
				HideProgressIndicator();
				_state = SocialManagerStates.Done;
				break;

			case SocialManagerStates.Done:
				_state = SocialManagerStates.Idle;
				break;
		}
	}

	private string GetScreenshotPath()
	{
		return Path.Combine(Application.persistentDataPath, _screenshotName);
	}

	/// <summary>
	/// Starts an ACTION_SEND Intent with the text and the image, through the chooser.
	/// </summary>
	private void ShowShareSheet()
	{
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
		intent.Call<AndroidJavaObject>("setAction", "android.intent.action.SEND");
		intent.Call<AndroidJavaObject>("setType", "image/png");
		intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", _text);

		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + GetScreenshotPath());
		intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.STREAM", uri);

		AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intent, TextManager.GetInstance().GetText("SHARE"));

		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", chooser);
	}
}
