using UnityEngine;

/// <summary>
/// An item lying on the map: the first hero touching it picks it up (the reward goes to the
/// battle's statistics) and it disappears.
/// </summary>
public class Item : MonoBehaviour
{
	public Stage.RewardType rewardType = Stage.RewardType.NO;
	public int value;
	public bool collected;

	void OnTriggerEnter2D(Collider2D other)
	{
		collect(other != null ? other.GetComponent<Heros>() : null);
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
		collect(coll.gameObject.GetComponent<Heros>());
	}

	public void collect(Heros hero)
	{
		if (collected || hero == null)
			return;
		collected = true;
		StatisticController.GetInstance().AddToBattleStat(BattleStatName.Get_Item, 1);
		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Utilities/get_item");
		gameObject.SetActive(false);
	}
}
