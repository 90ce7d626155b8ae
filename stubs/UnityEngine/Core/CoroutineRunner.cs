// Part of the engine stand-in's frame loop (no Unity counterpart): runs coroutines and the
// Invoke/InvokeRepeating timers of MonoBehaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class CoroutineRunner
	{
		internal enum Phase { Fixed, Update, EndOfFrame }

		private static readonly List<Coroutine> s_Active = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy || owner.gameObject.IsAsset || owner.m_Destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine, methodName);
			s_Active.Add(co);
			Advance(co);
			return co;
		}

		// Runs the coroutine up to its next yield (nested IEnumerators run inside it at once).
		private static void Advance(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_Stack.Count == 0)
				{
					Finish(co);
					// what waits on this coroutine goes on in the same frame
					foreach (Coroutine waiter in s_Active.ToArray())
						if (ReferenceEquals(waiter.m_Wait, co) && !waiter.m_Done && waiter.m_YieldFrame < Time.s_FrameCount)
							Advance(waiter);
					return;
				}
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.m_Done) return;
				if (!moved)
				{
					co.m_Stack.Pop();
					continue;
				}
				object y = top.Current;
				co.m_YieldFrame = Time.s_FrameCount;
				co.m_Wait = y;
				if (y is CustomYieldInstruction) return;
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					co.m_Stack.Push(nested);
					continue;
				}
				WaitForSeconds w = y as WaitForSeconds;
				if (w != null) co.m_WaitUntil = Time.s_Time + w.m_Seconds;
				return;
			}
		}

		private static void Finish(Coroutine co)
		{
			co.m_Done = true;
			co.m_Stack.Clear();
			s_Active.Remove(co);
		}

		private static bool Ready(Coroutine co, Phase phase)
		{
			object w = co.m_Wait;
			if (phase == Phase.Fixed) return w is WaitForFixedUpdate;
			if (phase == Phase.EndOfFrame) return w is WaitForEndOfFrame;
			if (w is WaitForFixedUpdate || w is WaitForEndOfFrame) return false;
			if (co.m_YieldFrame >= Time.s_FrameCount) return false;
			if (w is WaitForSeconds) return Time.s_Time >= co.m_WaitUntil - 1e-5;
			CustomYieldInstruction custom = w as CustomYieldInstruction;
			if (custom != null)
			{
				try
				{
					return !custom.keepWaiting;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					return true;
				}
			}
			Coroutine other = w as Coroutine;
			if (other != null) return other.m_Done;
			AsyncOperation op = w as AsyncOperation;
			if (op != null) return op.isDone;
			return true;
		}

		internal static void Resume(Phase phase)
		{
			foreach (Coroutine co in s_Active.ToArray())
			{
				if (co.m_Done) continue;
				MonoBehaviour owner = co.m_Owner;
				if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
				{
					Finish(co);
					continue;
				}
				if (Ready(co, phase)) Advance(co);
			}
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine, Coroutine coroutine, string methodName)
		{
			if (routine == null && coroutine == null && methodName == null) return;
			foreach (Coroutine co in s_Active.ToArray())
			{
				if (!ReferenceEquals(co.m_Owner, owner)) continue;
				if (routine != null && co.m_Routine != routine) continue;
				if (coroutine != null && co != coroutine) continue;
				if (methodName != null && co.m_MethodName != methodName) continue;
				Finish(co);
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_Active.ToArray())
				if (ReferenceEquals(co.m_Owner, owner)) Finish(co);
		}
	}

	internal static class InvokeRunner
	{
		private sealed class Entry
		{
			public MonoBehaviour owner;
			public string name;
			public double due;
			public float repeat;
		}

		private static readonly List<Entry> s_Entries = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			s_Entries.Add(new Entry { owner = owner, name = methodName, due = Time.s_Time + time, repeat = repeatRate });
		}

		internal static void Cancel(MonoBehaviour owner, string methodName)
		{
			if (owner == null) return;
			s_Entries.RemoveAll(e => ReferenceEquals(e.owner, owner) && (methodName == null || e.name == methodName));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			foreach (Entry e in s_Entries)
				if (ReferenceEquals(e.owner, owner) && (methodName == null || e.name == methodName))
					return true;
			return false;
		}

		internal static void Run()
		{
			foreach (Entry e in s_Entries.ToArray())
			{
				for (int n = 0; n < 100 && s_Entries.Contains(e) && Time.s_Time + 1e-5 >= e.due; n++)
				{
					if (e.owner.m_Destroyed)
					{
						s_Entries.Remove(e);
						break;
					}
					if (e.repeat > 0f) e.due += e.repeat;
					else s_Entries.Remove(e);
					MethodInfo m = Lifecycle.Find(e.owner.GetType(), e.name);
					if (m == null)
						Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
					else
						Lifecycle.Call(e.owner, m);
				}
			}
		}
	}
}
