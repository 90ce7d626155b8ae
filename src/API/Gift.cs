using System;

namespace API
{
	/// <summary>
	/// Gift requests.
	/// </summary>
	public static class Gift
	{
		/// <summary>
		/// Opens the daily gift; onSuccess gets the rewards (the next gift time comes with the
		/// reply's sync).
		/// </summary>
		public class CollectDailyGift : Request
		{
			private Action<UserAssetCollection> onSuccess;

			public CollectDailyGift(Action<UserAssetCollection> onSuccess)
			{
				this.onSuccess = onSuccess;
				Send(ServerEvent.DAILY_GIFT_OPEN, () => ServerConnection.GetInstance().CollectDailyGift());
			}

			protected override void OnSuccess(ServerEvent e)
			{
				if (onSuccess != null)
				{
					onSuccess(new UserAssetCollection((MatchResultReturnServerData)e.arguments["result"]));
				}
			}
		}
	}
}
