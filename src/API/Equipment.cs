using System;
using System.Collections;
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// Equipment requests.
	/// </summary>
	public static class Equipment
	{
		/// <summary>
		/// Sends the full list of favourited equipments; onSuccess after the server took it.
		/// </summary>
		public class Favourite : Request
		{
			private Action onSuccess;

			public Favourite(List<UIEquipmentData> favouritedEquipments, Action onSuccess)
			{
				this.onSuccess = onSuccess;
				List<int> bagIDs = new List<int>();
				foreach (UIEquipmentData equipment in favouritedEquipments)
				{
					bagIDs.Add(equipment.bagID);
				}
				Send(ServerEvent.SET_FAV, () => ServerConnection.GetInstance().SetEquipFavourite(bagIDs));
			}

			protected override void OnSuccess(ServerEvent e)
			{
				if (onSuccess != null)
				{
					onSuccess();
				}
			}
		}

		/// <summary>
		/// Sells the equipments; onSuccess after the server sold them (the coins and the bag come
		/// back in the reply's sync). Sent as {"action":"sell","list":[{"equipBagID":id}, ...]} to
		/// the equip path; the reply's result holds "moneyGain".
		/// </summary>
		public class Sell : Request
		{
			private Action onSuccess;

			public int moneyGain { get; private set; }

			public Sell(List<UIEquipmentData> equipments, Action onSuccess)
			{
				this.onSuccess = onSuccess;
				List<object> list = new List<object>();
				foreach (UIEquipmentData equipment in equipments)
				{
					Dictionary<string, object> item = new Dictionary<string, object>();
					item["equipBagID"] = equipment.bagID;
					list.Add(item);
				}
				Dictionary<string, object> param = new Dictionary<string, object>();
				param["action"] = "sell";
				param["list"] = list;
				Send(ServerEvent.SELL_EQUIPMENT, () =>
				{
					UIController.getInstance().showLoading();
					ServerRequest request = ServerRequest.Create(new ServerRequest.ServerResponseHandler(SellHandler), "request");
					ServerConnection.GetInstance().SendRequest("equip", param, request, false, false);
				});
			}

			// Reports the reply as SELL_EQUIPMENT, as ServerConnection's own handlers do.
			private static void SellHandler(ServerRequest request)
			{
				ServerReturnData data = request.jsonObj;
				ServerEvent e;
				if (data == null)
				{
					e = new ServerEvent(ServerEvent.SELL_EQUIPMENT, ServerEvent.ServerResultCode.ERROR);
					e.error = ErrorHandler.ErrorHandling(1005);
				}
				else if (data.error != null && data.error.code != 0)
				{
					e = new ServerEvent(ServerEvent.SELL_EQUIPMENT, ServerEvent.ServerResultCode.ERROR);
					e.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(data.error.code));
					e.error.message = data.error.message;
				}
				else if (data.result != null)
				{
					Hashtable map = new Hashtable();
					map["moneyGain"] = data.result.moneyGain;
					e = new ServerEvent(ServerEvent.SELL_EQUIPMENT, ServerEvent.ServerResultCode.SUCCESS);
					ServerConnection.GetInstance().DestroyRequest(request);
					e.arguments["result"] = map;
				}
				else
				{
					e = new ServerEvent(ServerEvent.SELL_EQUIPMENT, ServerEvent.ServerResultCode.ERROR);
					e.error = ErrorHandler.ErrorHandling(1002);
				}
				EventManager.GetInstance().dispatchEvent(e);
			}

			protected override void OnSuccess(ServerEvent e)
			{
				Hashtable map = e.arguments["result"] as Hashtable;
				if (map != null && map["moneyGain"] != null)
				{
					moneyGain = (int)map["moneyGain"];
				}
				if (onSuccess != null)
				{
					onSuccess();
				}
			}
		}

		/// <summary>
		/// Sends the fuse plan (each step: a target and the material fused into it); onSuccess gets
		/// the result after the reply's sync updated the bag.
		/// </summary>
		public class Upgrade : Request
		{
			private Action<ProgressionResultServerData> onSuccess;

			public Upgrade(List<UIEquipFuseHistory> histories, Action<ProgressionResultServerData> onSuccess)
			{
				this.onSuccess = onSuccess;
				Send(ServerEvent.POWERUP_EQUIPMENT, () => ServerConnection.GetInstance().EquipmentProgression(histories));
			}

			protected override void OnSuccess(ServerEvent e)
			{
				if (onSuccess != null)
				{
					onSuccess(e.arguments["result"] as ProgressionResultServerData);
				}
			}
		}

		/// <summary>
		/// Merges by a merge recipe: the main equipment and the material equipments become the
		/// recipe's result; onSuccess gets the result after the reply's sync updated the bag.
		/// </summary>
		public class Merge : Request
		{
			private Action<ProgressionResultServerData> onSuccess;

			public Merge(UIEquipmentFuseData fuseData, UIEquipmentData mainEquipment, List<UIEquipmentData> materials, Action<ProgressionResultServerData> onSuccess)
			{
				this.onSuccess = onSuccess;
				List<int> bagIDs = new List<int>();
				foreach (UIEquipmentData material in materials)
				{
					bagIDs.Add(material.bagID);
				}
				Send(ServerEvent.FUSE_EQUIPMENT, () => ServerConnection.GetInstance().EquipmentFuse(fuseData.fuseID, mainEquipment.bagID, bagIDs));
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
