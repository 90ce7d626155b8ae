/*
 * Declares Tower as a Coins subtype that adds no members.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Tower : Coins {
}
