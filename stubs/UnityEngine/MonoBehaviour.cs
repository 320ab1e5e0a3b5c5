// Stand-in for the engine's MonoBehaviour (Invoke by name, coroutines) and the yield instructions the coroutine scheduler understands.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Invoke and StartCoroutine only record entries in EngineLoop's shared invokes and coroutines
	/// lists, so timed calls and later coroutine steps happen only when EngineLoop runs them.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) { Debug.Log(message); }

		public void Invoke(string methodName, float time)
		{
			EngineLoop.invokes.Add(new EngineLoop.Invocation { owner = this, method = methodName, due = Time.time + time });
		}

		public void CancelInvoke(string methodName)
		{
			EngineLoop.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);
		}

		// Runs the routine at once up to its first yield; it is resumed by EngineLoop.Step
		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null, false); }

		public Coroutine StartCoroutine(string methodName, object value) { return StartCoroutine(methodName, value, true); }

		Coroutine StartCoroutine(string methodName, object value, bool hasValue)
		{
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName, value, hasValue);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null), methodName);
		}

		internal Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = this, routine = routine, methodName = methodName };
			EngineLoop.coroutines.Add(co);
			EngineLoop.Resume(co);
			return co;
		}

		public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutines(this, c => c == routine); }
		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object waitFor;
		internal float resumeAt;
		internal int yieldFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
