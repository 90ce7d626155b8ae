/*
 * Holds one friend message as serializable fields: ids, sender name, text, read flag and creation
 * date string.
 */
using System;
using System.Collections.Generic;

/// <summary>A message from a friend.</summary>
[Serializable]
public class MessageData
{
	public int messageID;
	public int userID;
	public int fromUserID;
	public string fromName = string.Empty;
	public string message = string.Empty;
	public bool read;
	public string createDate = string.Empty;
}
