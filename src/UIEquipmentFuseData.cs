/*
 * Describes one fusion recipe. The server fuse record supplies the source equipment, required
 * level, money and result. The item list becomes requirements, sorted by equipment ID and then
 * level.
 */
using System.Collections.Generic;

public class UIEquipmentFuseData
{
    public class Requirement {
        public int equipmentID;
        public int level;
        public Requirement(int equipmentID, int level) {
            this.equipmentID = equipmentID;
            this.level = level;
        }
    }

    private EquipmentFuseData fuseServerData;
    public List<Requirement> requirements;

    public int fuseID {
        get { return fuseServerData.equipmentFuseID; }
    }

    public int equipmentID {
        get { return fuseServerData.equipmentID; }
    }

    public int requireLevel {
        get { return fuseServerData.level; }
    }

    public int requireMoney {
        get { return fuseServerData.money; }
    }

    public int targetEquipmentID {
        get { return fuseServerData.toEquipmentID; }
    }

    public int targetLevel {
        get { return fuseServerData.toLevel; }
    }

    public UIEquipmentFuseData(EquipmentFuseData fuseServerData, List<EquipmentFuseItemsData> fuseItemDatas) {
        this.fuseServerData = fuseServerData;
        requirements = new List<Requirement>();
        foreach (var x in fuseItemDatas) {
            requirements.Add(new Requirement(x.equipmentID, x.level));
        }
        // Doubling the ID comparison lets it outweigh the level comparison: (5,2) against (7,1)
        // gives 2×-1+1 = -1, so ID 5 sorts first; equal IDs fall back to level, e.g. (5,1) against
        // (5,3) gives -1.
        requirements.Sort((x, y) => 2 * x.equipmentID.CompareTo(y.equipmentID) + x.level.CompareTo(y.level));
    }
}
