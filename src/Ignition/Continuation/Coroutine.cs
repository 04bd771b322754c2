/*
 * Runs iterator-based coroutines one step per EnterFrame call: each yielded WaitWhile is asked
 * with the number of frames spent on it, and the iterator advances once it returns false. Finished
 * tasks are collected first and removed and disposed after the loop, since the list can't change
 * while it is being enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ignition.Continuation
{
	public class Coroutine : IDisposable
	{
		public void Add(IEnumerable<int> coroutine)
		{
			// Yielding n keeps the predicate true while the frame count is below n.
			Add(coroutine.Select(wait => new WaitWhile(frames => frames < wait)));
		}

		public void Add(IEnumerable<WaitWhile> coroutine)
		{
			coroutines.AddLast(new CoroutineTask(coroutine.GetEnumerator()));
		}

		readonly LinkedList<CoroutineTask> coroutines = new LinkedList<CoroutineTask>();

		public void EnterFrame()
		{
			var exited = new LinkedList<CoroutineTask>();
			foreach (var task in coroutines)
			{
				if (task.HasExited)
				{
					exited.AddLast(task);
				}
				else
				{
					task.EnterFrame();
				}
			}
			foreach (var task in exited)
			{
				coroutines.Remove(task);
				task.Dispose();
			}
		}

		public void Dispose()
		{
			foreach (var task in coroutines)
			{
				task.Dispose();
			}
		}

		class CoroutineTask : IDisposable
		{
			int waitFrames = 0;

			readonly IEnumerator<WaitWhile> coroutine;

			public bool HasExited { get; private set; }

			public CoroutineTask(IEnumerator<WaitWhile> coroutine)
			{
				this.coroutine = coroutine;
			}

			public void EnterFrame()
			{
				if (HasExited)
				{
					return;
				}
				// Current is null before the first MoveNext, so the first frame only starts the
				// iterator.
				if (coroutine.Current == null)
				{
					this.HasExited = !coroutine.MoveNext();
					return;
				}
				var wait = coroutine.Current;
				if (!wait(waitFrames++))
				{
					waitFrames = 0;
					this.HasExited = !coroutine.MoveNext();
				}
			}

			public void Dispose()
			{
				if (HasExited)
				{
					return;
				}
				coroutine.Dispose();
				this.HasExited = true;
			}
		}
	}
}
