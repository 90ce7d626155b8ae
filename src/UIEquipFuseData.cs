/*
 * Tracks a fusion session for one target item. Refresh rebuilds the candidate list from the server
 * equipment list and replays every applied history on it: each kept item gets its predicted
 * next-level stats and each consumed item is dropped, so the list shows the bag as it will be
 * after all pending fusions. Select builds the current pair, Apply or ApplyAll push pairs onto the
 * history stack, Undo pops them, and each of these three then calls Refresh.
 */
using System.Collections.Generic;
using System;

public class UIEquipFuseData
{
	private EquipBagSyncData targetEquipment;

	public List<UIEquipmentData> equipmentDataList = new List<UIEquipmentData>();
	public UIEquipFuseHistory currentHistory;
	public List<UIEquipFuseHistory> histories = new List<UIEquipFuseHistory> ();

	public bool shouldMatchTarget = true;

	public UIEquipFuseData (EquipBagSyncData targetEquipment)
	{
		this.targetEquipment = targetEquipment;
		Refresh ();
		// Refresh must run first, because Select looks the bag id up in the freshly built list and
		// makes the target the first item of a pair if it is found and is not a wildcard.
		Select (targetEquipment.equipBagID);
	}

	public bool haveHistories
	{
		get
		{
			return histories != null && histories.Count > 0;
		}
	}

	public bool haveCurrentHistory
	{
		get
		{
			return currentHistory != null && currentHistory.equipA != null;
		}
	}

	public int totalCost
	{
		get
		{
			int cost = 0;

			foreach (var history in histories)
			{
				cost += history.cost;
			}

			return cost;
		}
	}

	public bool hasEnoughCoins
	{
		get
		{
			return GlobalData.GetInstance ().playerProfile.coin >= totalCost;
		}
	}

	public int currentSelectedEquipmentBagId
	{
		get
		{
			// Gives -1 when no pair is started, otherwise the bag id of whichever item of the pair
			// is kept.
			if (!haveCurrentHistory)
			{
				return -1;
			}

			return currentHistory.targetEquip.bagID;
		}
	}

	public void Apply ()
	{
		if (currentHistory != null && currentHistory.canFusion)
		{
			histories.Add (currentHistory);
			currentHistory = null;
			Refresh ();
		}
	}

	public bool canApplyAll
	{
		get
		{
			 // Batch fusion is offered only when the current first item is not equipped or
			 // favourited and is below max level, and at least one other free copy with the same
			 // id and level exists.
			 if (
				currentHistory != null &&
				!currentHistory.equipA.isFavourited &&
				!currentHistory.equipA.isEquipped &&
				currentHistory.equipA.level != currentHistory.equipA.maxLevel
			) {
				var duplicateEquipmentCount = equipmentDataList.FindAll (
					x => {
						return x.equipmentID == currentHistory.equipA.equipmentID &&
						x.bagID != currentHistory.equipA.bagID &&
						x.level == currentHistory.equipA.level &&
						!x.isFavourited &&
						!x.isEquipped;
					}
				).Count;

				return duplicateEquipmentCount >= 1;
			}

			return false;
		}
	}

	public void ApplyAll()
	{
		if (currentHistory != null)
		{
			var id = currentHistory.equipA.equipmentID;
			var level = currentHistory.equipA.level;

			// Pairs copies with the same id and level two at a time. Each pair is pushed with
			// isSkipped set to true, both items leave the working list, and the next remaining
			// copy starts a new pair. Example: five free copies at level 3 give two pairs; the
			// fifth copy finds no partner and the loop ends.
			do {
				var targetEquipmentIndex = equipmentDataList.FindIndex (
					x => {
						return x.equipmentID == id &&
						x.bagID != currentHistory.equipA.bagID &&
						x.level == level &&
						!x.isFavourited &&
						!x.isEquipped;
					}
				);

				if (targetEquipmentIndex >= 0)
				{
					currentHistory.AddAnotherEquip (equipmentDataList [targetEquipmentIndex], true);

					histories.Add (currentHistory);

					Func<UIEquipmentData, bool> Match = x => {
						return x.bagID == currentHistory.equipA.bagID || x.bagID == currentHistory.equipB.bagID;
					};

					equipmentDataList.RemoveAll (x => Match(x));

					var nextTargetEquipmentIndex = equipmentDataList.FindIndex (
						x => {
							return x.equipmentID == id && x.level == level && !x.isFavourited && !x.isEquipped;
						}
					);

					if (nextTargetEquipmentIndex >= 0)
					{
						currentHistory = new UIEquipFuseHistory (equipmentDataList [nextTargetEquipmentIndex]);
					}
					else
					{
						currentHistory = null;
					}
				}
				else
				{
					currentHistory = null;
				}
			} while (currentHistory != null);

			if (histories != null && histories.Count > 0)
			{
				// Marks the end of the batch: Undo removes this pair and then every skipped pair
				// before it, which undoes the whole batch in one step.
				histories [histories.Count - 1].isSkipped = false;
			}

			Refresh ();
		}
	}

	public bool Undo()
	{
		if (currentHistory != null)
		{
			currentHistory = null;
			Refresh ();
			return true;
		}
		else if (histories.Count > 0)
		{
			int equipBagID = histories [histories.Count - 1].targetEquip.bagID;
			histories.RemoveAt (histories.Count-1);

			if (histories.Count > 0)
			{
				int currentIndex = histories.Count - 1;

				// Pairs pushed by ApplyAll are skipped, so this loop removes the rest of that
				// batch. equipBagID ends as the kept item of the earliest pair removed.
				while (histories[currentIndex].isSkipped)
				{
					equipBagID = histories [currentIndex].targetEquip.bagID;
					histories.RemoveAt (currentIndex);

					if (histories.Count > 0)
					{
						currentIndex = histories.Count - 1;
					} else
					{
						break;
					}
				}

			}

			// Rebuilt before Select so that the bag id is looked up in a list without the undone
			// pairs, then rebuilt again after the pair is reopened.
			Refresh ();
			Select (equipBagID);
			Refresh ();

			return true;
		}

		return false;
	}

	public bool Select(int equipBagID)
	{
		var equipmentData = equipmentDataList.Find (x => x.bagID == equipBagID);

		if (equipmentData != null)
		{
			// Tapping the first item again cancels the pair. Any other item is tried as the
			// partner, and the method returns false if the first item cannot fuse with it.
			if (haveCurrentHistory)
			{
				if (equipmentData.bagID == currentHistory.equipA.bagID)
				{
					currentHistory = null;
					
					return true;
				}
				else
				{
					if (currentHistory.AddAnotherEquip (equipmentData, false))
					{
						return true;
					}
				}
			}
			else
			{
				if (equipmentData.isWildCard)
				{
					return false;
				}

				currentHistory = new UIEquipFuseHistory (equipmentData);

				return true;
			}
		}

		return false;
	}

	public void Refresh()
	{
		var equipmentDataList = new List<UIEquipmentData>();
		
		var equipments = ServerConnection.GetInstance().GetEquipmentList(); 
		
		foreach (var equipment in equipments)
		{
			var data = new UIEquipmentData(equipment);

			if (data.equipmentID == this.targetEquipment.equipmentID || data.isWildCard || !this.shouldMatchTarget)
			{
				equipmentDataList.Add (data);
			}
		}

		foreach (var history in histories)
		{
			var index = equipmentDataList.FindIndex (x => x.bagID == history.targetEquip.bagID);

			if (index >= 0)
			{
				// Identity, lock and card fields come from the server copy (a); stats, rarity and
				// level come from the prediction (b).
				var a = equipmentDataList[index].equipmentServerData;
				var b = history.predictedEquip.equipmentServerData;

				equipmentDataList[index] = new UIEquipmentData (new EquipBagSyncData(
					a.equipBagID,
					a.equipmentID,
					a.equipmentNo,
					a.fullName,
					a.fullDescription,
					a.origName,
					a.origDescription,
					a.param,
					b.hp,
					b.def,
					b.atk,
					b.rcv,
					b.skill,
					b.critical,
					b.sellPrice,
					b.resourceID,
					b.type,
					b.value,
					b.rarity,
					b.level,
					a.favourite,
					a.isEquipped,
					a.teamOrder,
					a.minLevel,
					a.maxLevel,
					a.getDate,
					a.cards	
				));

				equipmentDataList.RemoveAll (x => x.bagID == history.resolveEquip.bagID);
			}
		}

		this.equipmentDataList = new List<UIEquipmentData>();
		
		foreach (var x in equipmentDataList)
		{
			this.equipmentDataList.Add(x);
		}

		// sort equipments. the best equipemnt are in the front of list
		this.equipmentDataList.Sort(
			(x, y) =>
			{
			// Each CompareTo here yields -1, 0 or 1, and each weight exceeds the sum of all lower
			// ones (63 < 64), so the first differing key decides the order. The resulting order is
			// non-wildcards first, then equipped-and-favourited, equipped, favourited, then
			// ascending equipment id and level, then higher bag id first.
			int result = 
					64 * x.isWildCard.CompareTo(y.isWildCard) +
					32 * (y.isEquipped && y.isFavourited).CompareTo(x.isEquipped && x.isFavourited) +
					16 * y.isEquipped.CompareTo(x.isEquipped) +
					8 * y.isFavourited.CompareTo(x.isFavourited) +
					4 * x.equipmentID.CompareTo(y.equipmentID) +
					2 * x.level.CompareTo(y.level) +
					1 * y.bagID.CompareTo(x.bagID)
				;

				return result;
			}
		);
	}
}
