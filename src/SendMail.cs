/*
 * Opens the device mail client with a bug report addressed to the fixed receiver. The subject
 * carries the player's user ID, and the body adds the device model, the OS and the user ID after
 * the message. An Attachment parameter is appended when a path is given.
 */
using UnityEngine;

public class SendMail {
	public const string receiver = "testing@studio.example";

	public static void EmailUs(string message, string attachmentPath)
	{
		string userID = GlobalData.GetInstance().playerProfile.userId.ToString();
		string escapedURL = MyEscapeURL("[Bug Report] from " + GlobalData.GetInstance().playerProfile.userId.ToString());
		string escapedBody = MyEscapeURL(message + 
		                                 "\n\n\n\n" + "________" + 
		                                 "\n\n" + "Please Do Not Modify This" + 
		                                 "\n\n" + "Model: " + SystemInfo.deviceModel + 
		                                 "\n\n" + "OS: " + SystemInfo.operatingSystem + 
		                                 "\n\n" + "userID: " + userID + 
		                                 "\n\n\n" + "________");
		// Only the exact empty string leaves out the Attachment parameter.
		string path = (attachmentPath == string.Empty) ? string.Empty : "&Attachment=" + MyEscapeURL(attachmentPath);
		Debug.Log(path);
		Application.OpenURL("mailto:" + SendMail.receiver + "?subject=" + escapedURL + "&body=" + escapedBody + path);
	}

	private static string MyEscapeURL (string url) {
		// EscapeURL encodes spaces as "+"; replacing them with "%20" keeps spaces as spaces in the
		// mailto fields. Literal plus signs are already escaped as %2B, so they are untouched.
		return WWW.EscapeURL(url).Replace("+","%20");
	}
}
