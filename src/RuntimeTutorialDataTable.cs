// Database存放每個教學時的資料

public class RuntimeTutorialDataTable: RuntimeDBTable<TutorialData> {

    /// <summary>
    /// Tutorial steps are stored unconverted, keyed by id.
    /// </summary>
    public override int GetID(TutorialData data)
    {
        return data.id;
    }
}
