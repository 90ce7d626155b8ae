using System;
using System.Collections.Generic;

/// <summary>A gift waiting in the gift box: its reward and message.</summary>
[Serializable]
public class GiftData
{
	public int giftID;
	public int userID;
	public Stage.RewardType type;
	public int value;
	public int amount = 1;
	public int level;
	public string message = string.Empty;
	public string createDate = string.Empty;
	public string expireDate = string.Empty;
}
