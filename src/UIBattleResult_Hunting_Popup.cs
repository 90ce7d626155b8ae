/// <summary>
/// Result popup of a hunting battle: the header, the hunting transcript (points, kills, deaths,
/// damage) and the loot panel.
/// </summary>
public class UIBattleResult_Hunting_Popup : UIBattleResult_Popup
{
}
