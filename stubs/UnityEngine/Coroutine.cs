// Stand-in for UnityEngine.YieldInstruction, WaitForSeconds and Coroutine: what a coroutine waits on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		float until;
		int stepFrame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			root = routine;
			this.methodName = methodName;
			stack.Push(routine);
		}

		internal bool Ready()
		{
			if (Time.frameCount <= stepFrame) return false;
			switch (wait)
			{
				case WaitForSeconds _: return Time.time >= until;
				case Coroutine c: return c.done;
				case null: return true;
			}
			// Any other yielded object with a public bool isDone is waited on until it is true;
			// Unity does that only for its own types and otherwise resumes next frame.
			PropertyInfo p = wait.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
			return p == null || p.PropertyType != typeof(bool) || (bool)p.GetValue(wait);
		}

		internal void Step()
		{
			stepFrame = Time.frameCount;
			while (stack.Count > 0 && !done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Engine.Report(e); done = true; return; }
				if (!more) { stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				wait = y;
				if (y is WaitForSeconds w) until = Time.time + w.seconds;
				return;
			}
			done = true;
			// As in Unity, a coroutine waiting on this one resumes in the same frame.
			foreach (Coroutine w in Engine.coroutines.ToArray())
				if (w.wait == this && !w.done && !w.owner.destroyed && w.owner.gameObject.activeInHierarchy) w.Step();
		}
	}
}
