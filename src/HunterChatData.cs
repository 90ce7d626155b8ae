using System;

/// <summary>
/// One line of the hunting battle chat log: who said it (seat, name, hero shown beside it) and
/// either a text or an emoji number.
/// </summary>
[Serializable]
public class HunterChatData
{
	public int i;
	public string userName;
	public string text;
	public int heroNo;
	public int heroRarity;
	public bool isEmoji;
	public int emoji;
}
