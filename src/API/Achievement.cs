using System;

namespace API
{
	/// <summary>
	/// Achievement requests.
	/// </summary>
	public static class Achievement
	{
		/// <summary>
		/// Collects one achievement's reward; onSuccess gets the rewards. While the hero or
		/// equipment bag is full nothing is sent and onSlotFull is called.
		/// </summary>
		public class Collect : Request
		{
			private Action<UserAssetCollection> onSuccess;

			public Collect(AchievementPopupData achievementData, Action<UserAssetCollection> onSuccess, Action onSlotFull)
			{
				this.onSuccess = onSuccess;
				if (IsAnySlotFull())
				{
					if (onSlotFull != null)
					{
						onSlotFull();
					}
					return;
				}
				Send(ServerEvent.COLLECT_ACHIEVEMENT, () => ServerConnection.GetInstance().CollectAchievement(achievementData.achievementID));
			}

			protected override void OnSuccess(ServerEvent e)
			{
				if (onSuccess != null)
				{
					onSuccess(new UserAssetCollection((MatchResultReturnServerData)e.arguments["result"]));
				}
			}
		}

		/// <summary>
		/// Collects every claimable achievement; as Collect.
		/// </summary>
		public class CollectAll : Request
		{
			private Action<UserAssetCollection> onSuccess;

			public CollectAll(Action<UserAssetCollection> onSuccess, Action onSlotFull)
			{
				this.onSuccess = onSuccess;
				if (IsAnySlotFull())
				{
					if (onSlotFull != null)
					{
						onSlotFull();
					}
					return;
				}
				Send(ServerEvent.COLLECT_ACHIEVEMENT, () => ServerConnection.GetInstance().CollectAchievementAll());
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
