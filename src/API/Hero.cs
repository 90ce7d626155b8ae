using System;
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// Hero requests.
	/// </summary>
	public static class Hero
	{
		/// <summary>
		/// Feeds the material heroes to the target (the "progression" request); onSuccess gets the
		/// result (exp gained, success type) after the reply's sync updated the bag.
		/// </summary>
		public class PowerUp : Request
		{
			private Action<ProgressionResultServerData> onSuccess;

			public PowerUp(UIHeroData targetHeroData, List<UIHeroData> materialHeroDatas, Action<ProgressionResultServerData> onSuccess)
			{
				this.onSuccess = onSuccess;
				List<int> bagIDs = new List<int>();
				foreach (UIHeroData heroData in materialHeroDatas)
				{
					bagIDs.Add(heroData.bagID);
				}
				Send(ServerEvent.POWERUP, () => ServerConnection.GetInstance().Progression(targetHeroData.bagID, bagIDs));
			}

			protected override void OnSuccess(ServerEvent e)
			{
				if (onSuccess != null)
				{
					onSuccess(e.arguments["result"] as ProgressionResultServerData);
				}
			}
		}
	}
}
