using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The changes of one table in a reply's sync data: action "replace" swaps the whole table for
/// data; insertData and updateData rows are written over the rows with the same key;
/// deleteData rows are removed.
/// </summary>
[Serializable]
public abstract class SyncActionData
{
	public string action = string.Empty;

	public abstract IList GetData();
	public abstract IList GetInsertData();
	public abstract IList GetUpdateData();
	public abstract IList GetDeleteData();

	/// <summary>Whether this carries any change.</summary>
	public bool HasChanges()
	{
		return action == "replace" || Count(GetData()) > 0 || Count(GetInsertData()) > 0 || Count(GetUpdateData()) > 0 || Count(GetDeleteData()) > 0;
	}

	static int Count(IList list)
	{
		return list == null ? 0 : list.Count;
	}

	public string ToJson()
	{
		return JsonUtility.ToJson(this);
	}
}
