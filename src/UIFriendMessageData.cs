/// <summary>
/// A friend message for the mailbox pages; isSentFromMe tells outgoing from incoming.
/// </summary>
public class UIFriendMessageData
{
	public MessageData messageServerData { get; private set; }

	public int messageID { get { return messageServerData.messageID; } }

	/// <summary>Sent by the logged-in player (false while no profile is loaded).</summary>
	public bool isSentFromMe
	{
		get
		{
			PlayerProfile profile = GlobalData.GetInstance().playerProfile;
			return profile != null && messageServerData.fromUserID == profile.userId;
		}
	}

	public UIFriendMessageData(MessageData messageServerData)
	{
		this.messageServerData = messageServerData;
	}
}
