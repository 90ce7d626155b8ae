using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One call to the game server, living on its own GameObject (named after the call) until the
/// connection destroys it. SubmitRequest posts the form through WWW, reads the reply with
/// ServerConnection.Parse into jsonObj, applies the reply's sync data to the local DB (SYNC_DONE
/// is announced when it is applied), hides the loading indicator and calls the handler. Retry
/// sends the same form again.
/// </summary>
public class ServerRequest : MonoBehaviour
{
	public delegate void ServerResponseHandler(ServerRequest request);

	/// <summary>How many times a request that got no reply is sent again on its own.</summary>
	public int maxAutoRetry = 1;

	/// <summary>The reply, parsed. Set before the handler is called.</summary>
	public ServerReturnData jsonObj;

	/// <summary>The reply as plain JSON text (after decryption and decompression).</summary>
	public string text = string.Empty;

	ServerResponseHandler handler;
	string url;
	WWWForm form;
	Dictionary<string, string> headers;
	bool checkServerStatus;
	int autoRetries;
	bool destroyed;

	public static ServerRequest Create(ServerResponseHandler handler, string name = "request")
	{
		GameObject go = new GameObject(name);
		DontDestroyOnLoad(go);
		ServerRequest request = go.AddComponent<ServerRequest>();
		request.handler = handler;
		return request;
	}

	public IEnumerator SubmitRequest(string url, WWWForm form, Dictionary<string, string> headers, bool checkServerStatus)
	{
		this.url = url;
		this.form = form;
		this.headers = headers;
		this.checkServerStatus = checkServerStatus;

		Dictionary<string, string> allHeaders = new Dictionary<string, string>();
		foreach (KeyValuePair<string, string> pair in form.headers)
			allHeaders[pair.Key] = pair.Value;
		if (headers != null)
		{
			foreach (KeyValuePair<string, string> pair in headers)
				allHeaders[pair.Key] = pair.Value;
		}

		WWW www = new WWW(url, form.data, allHeaders);
		yield return www;

		if (destroyed)
			yield break;

		if (!string.IsNullOrEmpty(www.error) && string.IsNullOrEmpty(www.text))
		{
			Debug.LogWarning("Server request failed: " + url + " : " + www.error);
			// No reply at all: the same form goes out once more before the failure is reported.
			if (autoRetries < maxAutoRetry)
			{
				autoRetries++;
				StartCoroutine(SubmitRequest(url, form, headers, checkServerStatus));
				yield break;
			}
			jsonObj = null;
			text = string.Empty;
			// The handler reports the missing reply (jsonObj null) to its listeners.
			if (checkServerStatus)
				ServerConnection.GetInstance().SetServerStatus(ServerConnection.ServerStatus.DISCONNECTED);
			UIController.getInstance().hideLoading();
			CallHandler();
			yield break;
		}

		// Requests that check the server status (the auth calls) record that the server answered.
		if (checkServerStatus)
			ServerConnection.GetInstance().SetServerStatus(ServerConnection.ServerStatus.CONNECTED);
		try
		{
			jsonObj = ServerConnection.GetInstance().Parse(www.text);
		}
		catch (Exception e)
		{
			// A reply that is neither JSON nor a cipher text of the protocol (e.g. an HTML error
			// page) is an unreadable reply, as Parse reports it for text it cannot read.
			jsonObj = new ServerReturnData();
			jsonObj.error = new ServerReturnData.ErrorData();
			jsonObj.error.code = ERROR.JSON_PARSING_ERROR;
			jsonObj.error.message = "Parsing error. ===> " + e.Message;
		}
		text = PlainText(www.text);
		if (jsonObj != null && !string.IsNullOrEmpty(jsonObj.serverTime))
			TimerController.getInstance().updateCurrentTime(jsonObj.serverTime);

		if (jsonObj != null && jsonObj.sync != null && (jsonObj.error == null || jsonObj.error.code == 0))
		{
			// The local store is brought up to date before the handler runs, so the handler and
			// the SYNC_DONE listeners read the new data.
			yield return StartCoroutine(DB.GetInstance().syncDB(jsonObj.sync, gameObject));
		}

		UIController.getInstance().hideLoading();
		CallHandler();
	}

	/// <summary>The reply as JSON text: as it came when it is plain JSON, else decrypted and decompressed.</summary>
	static string PlainText(string reply)
	{
		if (string.IsNullOrEmpty(reply))
			return string.Empty;
		string trimmed = reply.Trim();
		if (trimmed.StartsWith("{") && trimmed.EndsWith("}"))
			return trimmed;
		string decrypted = Crypto.Decrypt(trimmed, ServerConnection.GetInstance().GetKey());
		if (decrypted == string.Empty)
			return string.Empty;
		try
		{
			return CompressString.StringCompressor.DecompressString(decrypted);
		}
		catch (Exception)
		{
			return string.Empty;
		}
	}

	void CallHandler()
	{
		if (handler == null)
			return;
		try
		{
			handler(this);
		}
		catch (Exception e)
		{
			Debug.LogError("Server reply handler failed (" + name + "): " + e);
		}
	}

	/// <summary>Sends the same request again (the connection's RetryRequest).</summary>
	public void Retry()
	{
		if (destroyed || url == null)
			return;
		autoRetries = 0;
		jsonObj = null;
		UIController.getInstance().showLoading();
		StartCoroutine(SubmitRequest(url, form, headers, checkServerStatus));
	}

	/// <summary>Ends the request: its object goes away and a late reply reaches no handler.</summary>
	public void Destroy()
	{
		if (destroyed)
			return;
		destroyed = true;
		handler = null;
		StopAllCoroutines();
		Destroy(gameObject);
	}
}
