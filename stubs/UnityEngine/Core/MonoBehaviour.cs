// Stand-in for UnityEngine.MonoBehaviour: base of game scripts; lifecycle methods (Awake, Start,
// Update ...) are found by reflection and called by EngineLoop; coroutines and Invoke timers.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: routine is null");
				return null;
			}
			return CoroutineRunner.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		// Starts the coroutine method of that name (public or not, with no or one argument);
		// StopCoroutine(methodName) can stop it.
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Lifecycle.FindMessageMethod(GetType(), methodName, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			IEnumerator routine = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
			return CoroutineRunner.Start(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			CoroutineRunner.Stop(this, routine, null, null);
		}

		public void StopCoroutine(Coroutine routine)
		{
			CoroutineRunner.Stop(this, null, routine, null);
		}

		public void StopCoroutine(string methodName)
		{
			CoroutineRunner.Stop(this, null, null, methodName);
		}

		public void StopAllCoroutines()
		{
			CoroutineRunner.StopAll(this);
		}

		// Calls the method of that name (public or not, no arguments) after `time` seconds.
		public void Invoke(string methodName, float time)
		{
			InvokeRunner.Add(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			InvokeRunner.Add(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			InvokeRunner.Cancel(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			InvokeRunner.Cancel(this, methodName);
		}

		public bool IsInvoking()
		{
			return InvokeRunner.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return InvokeRunner.IsInvoking(this, methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
