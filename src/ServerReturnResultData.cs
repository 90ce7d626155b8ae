using System;
using System.Collections.Generic;

/// <summary>The result part of a server reply: what a call produced (gains, drops, progress) and its result code.</summary>
[Serializable]
public class ServerReturnResultData
{
	/// <summary>Ranking points of a ranking stage: this play and the total.</summary>
	[Serializable]
	public class RankPoint
	{
		public int point;
		public int total;
		public int rank;
	}
	
	/// <summary>Points of a hunting battle, by what earned them.</summary>
	[Serializable]
	public class HuntingPoint
	{
		public int damage;
		public int kill;
		public int hurt;
		public int die;
		public int point;
		public int totalPoint;
	}
	
	/// <summary>The stage a result belongs to (its story to play after the battle).</summary>
	[Serializable]
	public class StageResult
	{
		public int stageID;
		public string story = string.Empty;
	}
	
	/// <summary>An amount of a currency gained (currency: the wallet's currencyTypeName).</summary>
	[Serializable]
	public class WalletResult
	{
		public string currency = string.Empty;
		public int amount;
	}
	
	// 0 for a plain success; some calls answer with their own codes (e.g. 3001: user not found).
	public int code;
	public int logID;
	public int money;
	public int exp;
	public int moneyGain;
	public int palGain;
	public int rating;
	public StageResult stage;
	public ServerUserMatchResultData user;
	public RankPoint rankPoint;
	public HuntingPoint huntingPoint;
	public List<int> mission = new List<int>();
	public List<WalletResult> wallets = new List<WalletResult>();
	public List<ServerCardResultData> cards = new List<ServerCardResultData>();
	public List<ServerHeroResultData> hero = new List<ServerHeroResultData>();
	public List<ServerEquipmentResultData> equipments = new List<ServerEquipmentResultData>();
	public List<BaseData> bases = new List<BaseData>();
	public List<TitleData> titles = new List<TitleData>();
	public FriendData friend;
	// Power-up / fuse / evolution / break outcome.
	public int bagID;
	public int equipBagID;
	public int progressType;
	public float expGain;
	public int fromCardID;
	public int toCardID;
	public int fromLevel;
	public int toLevel;
}
