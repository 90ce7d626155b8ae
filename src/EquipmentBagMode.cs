/// <summary>
/// Which equipments the equipment bag lists: all, those that can be fused with another bag item,
/// or those that have a merge recipe.
/// </summary>
public enum EquipmentBagMode
{
	ALL_EQUIPMENTS,
	CAN_FUSE,
	CAN_MERGE
}
