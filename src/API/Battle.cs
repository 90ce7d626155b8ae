/*
 * Sends a finished stage's match data under the END_GAME event and, on success, gives the caller
 * the parsed result together with the stage's own rewards. The constructor stores the callback
 * before starting the send. OnSuccess later reads the event's "result" and "rawResult" arguments.
 * It then turns rawResult's stageReward JSON text into AutoRewardData entries.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

namespace API
{
	/// <summary>
	/// Battle requests.
	/// </summary>
	public static class Battle
	{
		/// <summary>
		/// Submits a finished stage; onSuccess gets the parsed result and the rewards the stage
		/// gave by itself (the reply's "stageReward" list of {name, rewardIDs}; empty when none).
		/// </summary>
		public class SubmitMatchResult : Request
		{
			private Action<MatchResultReturnServerData, AutoRewardData[]> onSuccess;

			public SubmitMatchResult(MatchResultServerData matchResultServerData, Action<MatchResultReturnServerData, AutoRewardData[]> onSuccess)
			{
				this.onSuccess = onSuccess;
				Send(ServerEvent.END_GAME, () => ServerConnection.GetInstance().SubmitMatchResult(matchResultServerData));
			}

			protected override void OnSuccess(ServerEvent e)
			{
				MatchResultReturnServerData result = e.arguments["result"] as MatchResultReturnServerData;
				ServerReturnData rawResult = e.arguments["rawResult"] as ServerReturnData;
				// A missing raw result is handled like an empty stageReward, so the callback
				// always gets an array, never null.
				AutoRewardData[] autoRewards = ParseAutoRewards(rawResult != null ? rawResult.stageReward : null);
				if (onSuccess != null)
				{
					onSuccess(result, autoRewards);
				}
			}

			private static AutoRewardData[] ParseAutoRewards(string stageReward)
			{
				List<AutoRewardData> rewards = new List<AutoRewardData>();
				if (string.IsNullOrEmpty(stageReward))
				{
					return rewards.ToArray();
				}
				// Text that is not a JSON array, such as an object or unreadable text, gives an
				// empty array.
				List<object> items = Json.Deserialize(stageReward) as List<object>;
				if (items == null)
				{
					return rewards.ToArray();
				}
				foreach (object item in items)
				{
					Dictionary<string, object> dict = item as Dictionary<string, object>;
					if (dict == null)
					{
						continue;
					}
					AutoRewardData reward = new AutoRewardData();
					// The name comes from "name" first, then "title"; with neither, the reward
					// keeps its default name.
					if (dict.ContainsKey("name") && dict["name"] != null)
					{
						reward.name = dict["name"].ToString();
					}
					else if (dict.ContainsKey("title") && dict["title"] != null)
					{
						reward.name = dict["title"].ToString();
					}
					List<object> ids = dict.ContainsKey("rewardIDs") ? dict["rewardIDs"] as List<object> : null;
					if (ids != null)
					{
						foreach (object id in ids)
						{
							reward.rewardIDs.Add(Parser.JsonParse<int>(id));
						}
					}
					// Entries without "rewardIDs" are still added: [{"name":"A"}] gives one reward
					// with no ids.
					rewards.Add(reward);
				}
				return rewards.ToArray();
			}
		}
	}
}
