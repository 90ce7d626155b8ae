/// <summary>
/// Each int is its own key, which makes this a set of ids; repeats collapse.
/// </summary>
public class RuntimeUserCardHistoryTable : RuntimeDBTable<int> {

    public override int GetID(int data)
    {
        return data;
    }
}
