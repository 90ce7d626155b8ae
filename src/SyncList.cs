/*
 * Holds one table's full rows plus its inserted, updated and deleted rows, and hands each list out
 * untyped through SyncActionData. The getters return these same list objects, not copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>The changes of a table whose rows are T.</summary>
[Serializable]
public class SyncList<T> : SyncActionData
{
	public List<T> data = new List<T>();
	public List<T> insertData = new List<T>();
	public List<T> updateData = new List<T>();
	public List<T> deleteData = new List<T>();

	public override IList GetData() { return data; }
	public override IList GetInsertData() { return insertData; }
	public override IList GetUpdateData() { return updateData; }
	public override IList GetDeleteData() { return deleteData; }
}
