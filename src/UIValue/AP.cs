/*
 * Wraps an AP cost and checks it against the player profile's currentStamina, a given number or
 * another AP; an equal amount counts as enough.
 */
using UnityEngine;

namespace UIValue
{
	public class AP
	{
		public AP(int apVal)
		{
			this.apVal = apVal;
		}

		public int apVal { get; private set; }


		public bool IsEnoughAP()
		{
			var currentApVal =
				GlobalData.GetInstance().playerProfile.currentStamina;
			return IsEnoughAP(currentApVal);
		}

		public bool IsEnoughAP(int currentApVal)
		{
			return currentApVal >= apVal;
		}

		public bool IsEnoughAP(AP currentAp)
		{
			return currentAp.apVal >= apVal;
		}

		public override string ToString()
		{
			return Translate.T("UI_COMMON_AP", apVal.ToNumberString());
		}
	}
}
