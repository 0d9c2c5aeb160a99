/*
 * Hands images, video, audio or plain text to other Android apps through a send intent and a
 * system chooser, and captures the screenshots those shares read back. Capture methods either
 * write a PNG file through ScreenCapture or keep the capture in screenshotTexture, optionally
 * showing or hiding a border and a watermark image first. The share and save methods each rebuild
 * a path from a filename plus Application.persistentDataPath, the temporary cache path or an
 * absolute folder. A capture and a later share therefore find the same file only when they get the
 * same name and location choice, which the parameterless overloads arrange by using the default
 * filenames and shareSubject.
 */
using UnityEngine;

using System.IO;
using UnityEngine.UI;

public class NativeShare : MonoBehaviour
{
	/// <summary>
	/// Optional overlay images that CaptureScreenshot shows or hides before capturing; either may
	/// be left unassigned.
	/// </summary>
	public Image imageBorder;
	public Image imageWaterMark;
	/// <summary>
	/// Holds the latest in-memory capture: CaptureScreenshotTexture replaces it and
	/// ShareScreenshotTextureWithText encodes it, so a capture must come before that share.
	/// </summary>
	public Texture2D screenshotTexture;

	/// <summary>
	/// Default filenames used by the parameterless capture, save and share overloads, all resolved
	/// under Application.persistentDataPath.
	/// </summary>
	public string screenshotName = "screenshot2.png";
	public string videoName = "video.mp4";
	public string audioName = "audio.mp3";

	/// <summary>
	/// Subject passed by the one-argument share overloads; empty unless set.
	/// </summary>
	public string shareSubject = string.Empty;
	public string shareDescription = string.Empty;
	public string shareTitle = string.Empty;
	public string shareText = string.Empty;

    public void ShareText(string text)
    {
		ShareText(text, shareSubject);
	}

    /// <summary>
    /// Builds an ACTION_SEND intent carrying only subject and text as text/plain and starts it from
    /// Unity's current activity; it relies on the Java bridge, so it needs the Android player.
    /// </summary>
    public void ShareText(string text,string subject) {
		
		AndroidJavaClass sendIntentClassObject = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject sendIntent = new AndroidJavaObject("android.content.Intent");
		sendIntent.Call<AndroidJavaObject>("setAction", sendIntentClassObject.GetStatic<string>("ACTION_SEND"));
		AndroidJavaClass uriClassObject = new AndroidJavaClass("android.net.Uri");
		sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClassObject.GetStatic<string>("EXTRA_SUBJECT"), subject);
		sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClassObject.GetStatic<string>("EXTRA_TEXT"), text);
		sendIntent.Call<AndroidJavaObject>("setType", "text/plain");
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		// The chooser lists the apps able to handle the intent under the given title rather than
		// opening a default handler.
		AndroidJavaObject chooser = sendIntentClassObject.CallStatic<AndroidJavaObject>("createChooser", sendIntent, "Share Text");
		currentActivity.Call("startActivity", chooser);
	}

    public void ShareScreenshotWithText(string text) {
		ShareScreenshotWithText(text, shareSubject, true, screenshotName, string.Empty);
	}

	public void ShareTempScreenshotWithText(string text,string subject, string imageFilename, string absoluteImagePath = null) {
		string destination = string.Empty;
		if(absoluteImagePath == null)
		{
			destination = Path.Combine(Application.temporaryCachePath, imageFilename);
		}
		else
		{
			destination = Path.Combine(absoluteImagePath, imageFilename);
		}
		Debug.LogFormat("text: ({0}) subject: {1} path: {2}", shareText, subject, destination);
		AndroidJavaClass sendIntentClassObject = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject sendIntent = new AndroidJavaObject("android.content.Intent");
		sendIntent.Call<AndroidJavaObject>("setAction", sendIntentClassObject.GetStatic<string>("ACTION_SEND"));
		AndroidJavaClass uriClassObject = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClassObject.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
		sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClassObject.GetStatic<string>("EXTRA_STREAM"), uriObject);
		sendIntent.Call<AndroidJavaObject>("setType", "image/png");
		sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClassObject.GetStatic<string>("EXTRA_SUBJECT"), subject);
		sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClassObject.GetStatic<string>("EXTRA_TEXT"), text);
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject chooser = sendIntentClassObject.CallStatic<AndroidJavaObject>("createChooser", sendIntent, "Share Screenshot");
		currentActivity.Call("startActivity", chooser);
	}

	/// <summary>
	/// Encodes screenshotTexture as PNG bytes, writes them where ShareTempScreenshotWithText will
	/// look, then shares them. Both methods build the destination by the same rule, so a change to
	/// one must be mirrored in the other.
	/// </summary>
	public void ShareScreenshotTextureWithText(string text, string subject, string imageFilename, string absoluteImagePath = null)
	{
		byte[] image = screenshotTexture.EncodeToPNG();
		string destination = string.Empty;
		if(absoluteImagePath == null)
		{
			destination = Path.Combine(Application.temporaryCachePath, imageFilename);
		}
		else
		{
			destination = Path.Combine(absoluteImagePath, imageFilename);
		}
		// WriteAllBytes replaces any existing file of that name, so repeated shares reuse one
		// path.
		File.WriteAllBytes(destination, image);

		ShareTempScreenshotWithText(text, subject, imageFilename, absoluteImagePath);
	}

	/// <summary>
	/// Shares an image already on disk, under Application.persistentDataPath when
	/// usePersistentDataPath is true and under absoluteImagePath otherwise. It pairs with
	/// CaptureScreenshot called with the same flag and filename.
	/// </summary>
	public void ShareScreenshotWithText(string text, string subject, 
	bool usePersistentDataPath, string imageFilename, string absoluteImagePath) {
		string destination = string.Empty;
		if(usePersistentDataPath)
		{
			destination = Path.Combine(Application.persistentDataPath, imageFilename);
		}
		else
		{
			destination = Path.Combine(absoluteImagePath, imageFilename);
		}

		AndroidJavaClass sendIntentClassObject = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject sendIntent = new AndroidJavaObject("android.content.Intent");
		sendIntent.Call<AndroidJavaObject>("setAction", sendIntentClassObject.GetStatic<string>("ACTION_SEND"));
		AndroidJavaClass uriClassObject = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClassObject.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
		sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClassObject.GetStatic<string>("EXTRA_STREAM"), uriObject);
		sendIntent.Call<AndroidJavaObject>("setType", "image/png");
		sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClassObject.GetStatic<string>("EXTRA_SUBJECT"), subject);
		sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClassObject.GetStatic<string>("EXTRA_TEXT"), text);
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject chooser = sendIntentClassObject.CallStatic<AndroidJavaObject>("createChooser", sendIntent, "Share Screenshot");
		currentActivity.Call("startActivity", chooser);

	}

    public void ShareVideoWithText(string text) {
		ShareVideoWithText(text, shareSubject, true, videoName, string.Empty);
	}

	/// <summary>
	/// Same intent pattern as the image share, tagged video/mp4; the file at the resolved path must
	/// already exist.
	/// </summary>
	public void ShareVideoWithText(string text, string subject, 
	bool usePersistentDataPath, string videoFilename, string absoluteVideoPath) {
		string destination = string.Empty;
		if(usePersistentDataPath)
		{
			destination = Path.Combine(Application.persistentDataPath, videoFilename);
		}
		else
		{
			destination = Path.Combine(absoluteVideoPath, videoFilename);
		}

		AndroidJavaClass sendIntentClassObject = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject sendIntent = new AndroidJavaObject("android.content.Intent");
		sendIntent.Call<AndroidJavaObject>("setAction", sendIntentClassObject.GetStatic<string>("ACTION_SEND"));
		AndroidJavaClass uriClassObject = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClassObject.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
		sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClassObject.GetStatic<string>("EXTRA_STREAM"), uriObject);
		sendIntent.Call<AndroidJavaObject>("setType", "video/mp4");
		sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClassObject.GetStatic<string>("EXTRA_SUBJECT"), subject);
		sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClassObject.GetStatic<string>("EXTRA_TEXT"), text);
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject chooser = sendIntentClassObject.CallStatic<AndroidJavaObject>("createChooser", sendIntent, "Share Screenshot");
		currentActivity.Call("startActivity", chooser);

	}

	
	public void ShareAudioWithText(string text) {
		ShareAudioWithText(text, shareSubject, true, audioName, string.Empty);
	}
	
	/// <summary>
	/// Audio counterpart of the video share; the file at the resolved path must already exist.
	/// </summary>
	public void ShareAudioWithText(string text, string subject, 
	bool usePersistentDataPath, string audioFilename, string absoluteAudioPath) {
		string destination = string.Empty;
		if(usePersistentDataPath)
		{
			destination = Path.Combine(Application.persistentDataPath, audioFilename);
		}
		else
		{
			destination = Path.Combine(absoluteAudioPath, audioFilename);
		}

		AndroidJavaClass sendIntentClassObject = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject sendIntent = new AndroidJavaObject("android.content.Intent");
		sendIntent.Call<AndroidJavaObject>("setAction", sendIntentClassObject.GetStatic<string>("ACTION_SEND"));
		AndroidJavaClass uriClassObject = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClassObject.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
		sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClassObject.GetStatic<string>("EXTRA_STREAM"), uriObject);
		// Tagged to match the default audioName's .mp3 extension.
		sendIntent.Call<AndroidJavaObject>("setType", "audio/mpeg");
		sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClassObject.GetStatic<string>("EXTRA_SUBJECT"), subject);
		sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClassObject.GetStatic<string>("EXTRA_TEXT"), text);
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject chooser = sendIntentClassObject.CallStatic<AndroidJavaObject>("createChooser", sendIntent, "Share Screenshot");
		currentActivity.Call("startActivity", chooser);
	}

    public void SaveImageToDevice() {
		SaveImageToDevice(true, screenshotName, string.Empty);
	}

	/// <summary>
	/// Moves the image into a fixed camera folder on external storage rather than copying it, so
	/// afterwards a share of the same name finds no source file. File.Move throws if the source is
	/// missing or the camera folder already holds a file of that name.
	/// </summary>
	public void SaveImageToDevice(bool usePersistentDataPath, string imageFilename, string absoluteImagePath) {
		if(usePersistentDataPath)
		{
			File.Move(Path.Combine(Application.persistentDataPath, imageFilename), 
			"/mnt/sdcard/DCIM/Camera/"+ imageFilename);
		}
		else
		{
			File.Move(Path.Combine(absoluteImagePath, imageFilename), 
			"/mnt/sdcard/DCIM/Camera/"+ imageFilename);
		}
	}

	public void CaptureScreenshot()
	{
		CaptureScreenshot(true, screenshotName, string.Empty, false, false);
	}

	/// <summary>
	/// With usePersistentDataPath only the bare filename is passed, and on mobile platforms Unity
	/// places such a file under Application.persistentDataPath. That is the folder the share and
	/// save methods combine with the same name.
	/// </summary>
	public void CaptureScreenshot(bool usePersistentDataPath, string outputImageFilename, 
	string absoluteImagePath = "", bool withBorder = false, bool withWaterMark = false)
	{
		string destination = string.Empty;
		if(usePersistentDataPath)
		{
			destination = outputImageFilename;
		}
		else
		{
			destination = Path.Combine(absoluteImagePath, outputImageFilename);
		}
		Debug.LogFormat("path: {0}", destination);
		// Each overlay is set explicitly either way, so a false flag hides an image an earlier
		// capture left visible. The overlays stay in that state after the call.
		if(imageBorder != null)
		{
			if(withBorder)
			{
				imageBorder.enabled = true;
			}
			else
			{
				imageBorder.enabled = false;
			}
		}

		if(imageWaterMark != null)
		{
			if(withWaterMark)
			{
				imageWaterMark.enabled = true;
			}
			else
			{
				imageWaterMark.enabled = false;
			}
		}

		// The capture is written at the end of the current frame, so the file does not exist yet
		// when this returns; a share or save must run at least one frame later.
		ScreenCapture.CaptureScreenshot(destination);
	}

	/// <summary>
	/// Captures the screen into memory instead of a file, for ShareScreenshotTextureWithText.
	/// </summary>
	public void CaptureScreenshotTexture()
	{
		// A factor of 1 captures at the current screen resolution; the previous capture is freed.
		if(screenshotTexture != null)
		{
			Destroy(screenshotTexture);
		}
		screenshotTexture = ScreenCapture.CaptureScreenshotAsTexture(1);
	}


}
