using UnityEngine;

/// <summary>
/// Component of the hyper skill step effect prefab (fx_hyper_step) that
/// AttackEffectController.getHyperStepEffect hands out. The effect itself is the prefab's art.
/// </summary>
public class HyperStepEffect : MonoBehaviour
{
}
