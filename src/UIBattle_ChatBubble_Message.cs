using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chat bubble with a player's name and message.
/// </summary>
public class UIBattle_ChatBubble_Message : UIBattle_ChatBubble_Base
{
	public Text nameLabel;
	public Text messageLabel;

	public void SetupAndShow(string userName, string message)
	{
		nameLabel.text = userName;
		messageLabel.text = message;
		Show();
	}
}
