/*
 * Declares an empty abstract component type with no members of its own, for subclasses to extend.
 */
using MiniJSON;
using UnityEngine;

public abstract class PassiveSkillBase : MonoBehaviour {
}
