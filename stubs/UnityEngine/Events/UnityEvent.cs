// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent (runtime listeners only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	/// <summary>Common part: an ordered list of listeners; Invoke calls a snapshot of it in order.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		private readonly List<Delegate> listeners = new List<Delegate>();

		protected void AddDelegate(Delegate call)
		{
			if (call != null)
				listeners.Add(call);
		}

		// Removes every registration of the same target and method, as Unity does.
		protected void RemoveDelegate(Delegate call)
		{
			if (call == null)
				return;
			listeners.RemoveAll(d => d.Target == call.Target && d.Method == call.Method);
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		protected Delegate[] Snapshot()
		{
			return listeners.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddDelegate(call); }
		public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
		public void Invoke()
		{
			foreach (Delegate d in Snapshot())
				((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Snapshot())
				((UnityAction<T0>)d)(arg0);
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (Delegate d in Snapshot())
				((UnityAction<T0, T1>)d)(arg0, arg1);
		}
	}
}
