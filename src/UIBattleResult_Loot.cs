/*
 * Result section listing coins, experience and dropped items. Setup builds one slot per loot
 * entry, and Play reveals the slots in sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleResult_Loot : UIBattleResult_Component
{
    public RectTransform mainContainer_RT;

    public RectTransform basicRewardContainer_RT;

    public Text rewardCoin_Label;

    public Text rewardExp_Label;

    public GameObject loot_Prefab;

    public RectTransform lootContainer_RT;

    private List<UIBattleResult_LootSlot> lootItems = new List<UIBattleResult_LootSlot>();

    private bool canSkip = true;

    public override void Setup(UIBattleResult_Data resultData)
    {
        foreach (UIBattleResult_Data.Loot loot2 in resultData.loots)
        {
            UIBattleResult_LootSlot uIBattleResult_LootSlot = InstantiateAt<UIBattleResult_LootSlot>(loot_Prefab, lootContainer_RT, false);
            uIBattleResult_LootSlot.Setup(loot2);
            lootItems.Add(uIBattleResult_LootSlot);
        }
        // The section is hidden when there is no money, no experience and no loot. Skipping is
        // then turned off, since nothing plays.
        if (resultData.money > 0L || resultData.exp > 0 || lootItems.Count > 0)
        {
            mainContainer_RT.gameObject.SetActive(true);
            // The coin and experience row shows only if either value is above zero, even when loot
            // alone keeps the section visible.
            basicRewardContainer_RT.gameObject.SetActive(resultData.money > 0L || resultData.exp > 0);
            rewardCoin_Label.text = resultData.money.ToNumberString();
            rewardExp_Label.text = resultData.exp.ToNumberString();
        }
        else
        {
            mainContainer_RT.gameObject.SetActive(false);
            canSkip = false;
        }
    }

    public override IEnumerator Play()
    {
        // Waits 0.2 s, then each slot's returned duration in turn, then another 0.2 s. With three
        // slots of 0.5 s each, that is 1.9 s in all.
        if (lootItems.Count > 0)
        {
            yield return new WaitForSeconds(0.2f);
            foreach (UIBattleResult_LootSlot lootItem in lootItems)
            {
                yield return new WaitForSeconds(lootItem.Play());
            }
            canSkip = false;
            yield return new WaitForSeconds(0.2f);
        }
        canSkip = false;
    }

    public override void ForceDone()
    {
        // Ends skipping and passes ForceDone on to every slot.
        canSkip = false;
        foreach (UIBattleResult_LootSlot lootItem in lootItems)
        {
            lootItem.ForceDone();
        }
    }

    public override bool GetCanSkip()
    {
        return canSkip;
    }
}
