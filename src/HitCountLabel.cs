using UnityEngine;

/// <summary>
/// Component of the hit-count label prefab (EffectsFX/Prefabs/BattleAttack/HitCountLabel) that
/// AttackEffectController.getHitCountLabel hands out. The label itself is the prefab's art.
/// </summary>
public class HitCountLabel : MonoBehaviour
{
}
