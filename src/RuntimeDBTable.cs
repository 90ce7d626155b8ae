/*
 * Generic in-memory table that keeps every row twice: in dataDict under the key GetID returns, and
 * in dataList for predicate scans. Each public write goes through the dictionary first and then
 * rebuilds dataList from its values, so the two stay in step and no key appears twice. Subclasses
 * supply GetID, plus converters that turn raw sync objects into TData and pass them to DataUpdate,
 * DataReplace or DataDelete.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using MathNet.Numerics.Statistics;

public abstract class RuntimeDBTable<TData> {

    /// <summary>
    /// Both collections are public, so code that writes to one directly must update the other too:
    /// key lookups read dataDict and scans read dataList.
    /// </summary>
    public Dictionary<int,TData> dataDict          = new Dictionary<int,TData>();
    public List<TData>           dataList          = new List<TData>();

    public int rowCount
    {
        get
        {
            if (dataList == null)   return 0;
            return dataList.Count;
        }
    }

    public bool isEmpty
    {
        get
        {
            return rowCount <= 0;
        }
    }

    public bool isNotEmpty
    {
        get
        {
            return !isEmpty;
        }
    }

    public TData FindByKey(int id)
    {
        if (dataDict.ContainsKey(id)) return dataDict[id];
        else                          return default(TData);
    }

    /// <summary>
    /// Intersect keeps the order of ids, drops repeats and skips ids that are not stored; for ids
    /// [3, 1, 3, 9] with keys 1 and 3 stored, this returns the rows for 3 and then 1. ids must not
    /// be null.
    /// </summary>
    public List<TData> FindAllByKey(List<int> ids)
    {
        return ids.Intersect(dataDict.Keys).Select( k => dataDict[k]).ToList();
    }

    public TData Find(Predicate<TData> match)
    {
        return dataList.Find(match);
    }

    public List<TData> FindAll(Predicate<TData> match)
    {
        return dataList.FindAll(match);
    }

    public bool IsExists(Predicate<TData> match)
    {
        return dataList.Exists(match);
    }

	/// <summary>
	/// Count this instance.
	/// </summary>
	public int Count()
    {
		return dataList.Count;
	}

	/// <summary>
	/// Counts the specific condition.
	/// </summary>
	/// <returns>The count.</returns>
	/// <param name="match">Match.</param>
	public int Count(Predicate<TData> match)
    {
		return FindAll(match).Count;
	}


	//==================== 資料庫操作 ====================//

    public void DataUpdate(List<TData> datas)
    {
        if (datas == null) return;

        foreach (TData data in datas)
        {
            if (data == null) continue;

            DataUpdate(data);
        }
        // Because the rebuild happens after the loop, a key given twice in datas ends up once,
        // holding the later row.
        dataList = dataDict.Values.ToList();    // Just update it, no need to iterate through the whole list.
    }

    public void DataReplace(List<TData> datas)
    {
        CleanAll();
        DataUpdate(datas);
    }


    /// <summary>
    /// Makes fresh instances rather than calling Clear, so lists taken from dataList earlier keep
    /// their old rows.
    /// </summary>
    protected void CleanAll()
    {
        dataList  = new List<TData>();
        dataDict  = new Dictionary<int, TData>();
    }


    public abstract int GetID(TData data); // Duplicated code here because we can't use virtual static method.

    //==================== 資料庫操作 內部使用 ====================//

    private void DataUpdate(TData data)
    {
        if (data == null)
        {
            return;
        }

        int id = GetID(data);
        // Indexer assignment inserts a new key or overwrites an existing one, which lets update
        // double as insert.
        dataDict[id] = data;
    }

    public void DataDelete(List<TData> datas)
    {
        if (datas == null) return;

        foreach (TData data in datas)
        {
            int id = GetID(data);
            if (dataDict.ContainsKey(id))
            {
                dataDict.Remove(id);
            }
        }
        dataList = dataDict.Values.ToList();    // Just update it, no need to iterate through the whole list.
    }

    public void DataDelete(List<int> dataIDs)
    {
        if (dataIDs == null) return;

        foreach (int id in dataIDs)
        {
            if (dataDict.ContainsKey(id))
            {
                dataDict.Remove(id);
            }
        }
        dataList = dataDict.Values.ToList();    // Just update it, no need to iterate through the whole list.
    }
}
