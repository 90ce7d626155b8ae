/// <summary>
/// Result popup of a normal stage: the header with the objective stars and the loot panel (coins,
/// exp and the dropped heroes, equipment and rating rewards).
/// </summary>
public class UIBattleResult_Loot_Popup : UIBattleResult_Popup
{
}
