/// <summary>
/// Session holder for equipment handling, kept by RuntimeData (_equipmentManager). The equipment
/// rows themselves live in RuntimeDB (equipmentBagTable, equipmentTable).
/// </summary>
public class EquipmentManager
{
}
