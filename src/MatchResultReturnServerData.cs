using System;
using System.Collections.Generic;

/// <summary>
/// A result that gives things (battle end, rewards, tickets, explorer): the raw result and its
/// parts, with the currency gains resolved to the wallets of MainUIConfig.
/// </summary>
public class MatchResultReturnServerData
{
	public ServerReturnResultData serverReturnResultData;
	public ServerUserMatchResultData user;
	public ServerReturnResultData.RankPoint rankPoint;
	public FriendData friend;
	public List<ServerCardResultData> cards = new List<ServerCardResultData>();
	public List<ServerHeroResultData> hero = new List<ServerHeroResultData>();
	public List<ServerEquipmentResultData> equipments = new List<ServerEquipmentResultData>();
	public List<BaseData> bases = new List<BaseData>();
	public List<TitleData> titles = new List<TitleData>();
	public Dictionary<MainUIConfig.WalletData, int> wallets = new Dictionary<MainUIConfig.WalletData, int>();

	public MatchResultReturnServerData(ServerReturnResultData result)
	{
		serverReturnResultData = result ?? new ServerReturnResultData();
		user = serverReturnResultData.user;
		rankPoint = serverReturnResultData.rankPoint;
		friend = serverReturnResultData.friend;
		if (serverReturnResultData.cards != null) cards = serverReturnResultData.cards;
		if (serverReturnResultData.hero != null) hero = serverReturnResultData.hero;
		if (serverReturnResultData.equipments != null) equipments = serverReturnResultData.equipments;
		if (serverReturnResultData.bases != null) bases = serverReturnResultData.bases;
		if (serverReturnResultData.titles != null) titles = serverReturnResultData.titles;

		// Each gained currency goes to the wallet of the same currency name; amounts of one
		// wallet add up. Currencies without a wallet are not shown.
		if (serverReturnResultData.wallets != null)
		{
			foreach (ServerReturnResultData.WalletResult gain in serverReturnResultData.wallets)
			{
				if (gain == null || gain.amount <= 0)
					continue;
				MainUIConfig.WalletData wallet = MainUIConfig.GetInstance().GetWalletDataByCurrency(gain.currency);
				if (wallet == null)
					continue;
				int amount;
				wallets.TryGetValue(wallet, out amount);
				wallets[wallet] = amount + gain.amount;
			}
		}
	}
}
