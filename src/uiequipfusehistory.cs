/// <summary>
/// One fusion pair. Unless the first item is already at max level, the pair gets a predicted
/// next-level copy of it and its upgrade cost; at max level the prediction stays null and the cost
/// stays 0. A partner is accepted only if the first item can fuse with it. The kept item is the
/// partner when that partner is equipped or favourited, otherwise the first item, and resolveEquip
/// is the other one.
/// </summary>
public class UIEquipFuseHistory
{
	public bool isSkipped = false;

	public UIEquipFuseHistory(UIEquipmentData equipA)
	{
		this.equipA = equipA;

		if (!equipA.isMaxLevel)
		{
			predictedEquip = UIEquipmentData.Create (
				equipA.equipmentID,
				equipA.level + 1
			);

			cost = equipA.GetUpgradeCost ();
		}
	}

	public UIEquipmentData equipA { get; private set;}
	public UIEquipmentData equipB { get; private set;}
	public UIEquipmentData predictedEquip { get; private set; }
	public int cost { get; private set;}

	public UIEquipmentData targetEquip
	{
		get
		{
			if (equipB != null)
			{
				if (equipB.isEquipped || equipB.isFavourited)
				{
					return equipB;
				}
			}
			
			return equipA;
		}
	}

	public UIEquipmentData resolveEquip
	{
		get
		{
			if (equipB != null)
			{
				if (equipA.bagID == targetEquip.bagID)
				{
					return equipB;
				}
				else
				{
					return equipA;
				}
			}

			return null;
		}
	}

	public bool canFusion
	{
		get
		{
			return equipA != null && equipB != null;
		}
	}

	public bool AddAnotherEquip(UIEquipmentData equipB, bool isSkipped = false)
	{
		if (equipA.CanFuseWith (equipB))
		{
			this.isSkipped = isSkipped;
			this.equipB = equipB;

			return true;
		}

		return false;
	}
}
