using System;
using System.Collections.Generic;
using System.Threading;

namespace Selnevel.Dpp.Common.Utility
{
	/// <summary>
	/// Runs queued work items on threads of its own, in parallel on as many threads as event numbers
	/// are given to the constructor. Only those event numbers are accepted.
	/// Every work item ends in exactly one of three ways: its callback runs; QueueUserWorkItem
	/// returns false and the caller handles it; or it was still waiting when the pool ended, and
	/// the pool runs its fallback.
	/// </summary>
	public class DPPThreadPool : IDisposable
	{
		/// <summary>
		/// A queued work item.
		/// </summary>
		private class WorkItem
		{
			public WaitCallback Callback;
			public object State;
			public Action Fallback;
		}

		private readonly object syncRoot = new object();

		private readonly HashSet<uint> acceptedEvents;

		private readonly Queue<WorkItem> queue = new Queue<WorkItem>();

		private readonly int threadCount;

		private readonly List<Thread> threads = new List<Thread>();

		private bool started = false;

		private bool ended = false;

		/// <summary>
		/// The pool accepts the given event numbers and runs them on as many threads.
		/// </summary>
		public DPPThreadPool(uint[] acceptedEvents)
			: this(acceptedEvents, acceptedEvents.Length)
		{
		}

		protected DPPThreadPool(uint[] acceptedEvents, int threadCount)
		{
			this.acceptedEvents = new HashSet<uint>(acceptedEvents);
			this.threadCount = Math.Max(1, threadCount);
		}

		/// <summary>
		/// Starts the threads. A pool that has ended does not start again.
		/// </summary>
		public void Start()
		{
			lock (this.syncRoot)
			{
				if (this.started || this.ended)
				{
					return;
				}
				this.started = true;
				for (int i = 0; i < this.threadCount; i++)
				{
					Thread thread = new Thread(this.Run);
					thread.IsBackground = true;
					thread.Name = this.GetType().Name;
					this.threads.Add(thread);
					thread.Start();
				}
			}
		}

		/// <summary>
		/// Queues a work item for the event. Returns false, and neither the callback nor the
		/// fallback is run, when the event number is not accepted or the pool is not running; the
		/// caller then runs its fallback itself. An item still waiting when the pool ends gets its
		/// fallback run by the pool instead of its callback.
		/// </summary>
		public bool QueueUserWorkItem(uint eventId, WaitCallback callback, object state, Action fallback)
		{
			lock (this.syncRoot)
			{
				if (!this.started || this.ended || !this.acceptedEvents.Contains(eventId))
				{
					return false;
				}
				this.queue.Enqueue(new WorkItem { Callback = callback, State = state, Fallback = fallback });
				Monitor.Pulse(this.syncRoot);
				return true;
			}
		}

		/// <summary>
		/// Stops the pool: no item is accepted any more, and the items still waiting get their
		/// fallbacks run. With wait, returns only after the items being run have finished.
		/// </summary>
		public void End(bool wait)
		{
			List<WorkItem> pending;
			List<Thread> running;
			lock (this.syncRoot)
			{
				if (this.ended)
				{
					return;
				}
				this.ended = true;
				pending = new List<WorkItem>(this.queue);
				this.queue.Clear();
				running = new List<Thread>(this.threads);
				Monitor.PulseAll(this.syncRoot);
			}

			foreach (WorkItem item in pending)
			{
				if (item.Fallback != null)
				{
					item.Fallback();
				}
			}

			if (wait)
			{
				foreach (Thread thread in running)
				{
					// A pool ended from one of its own items cannot wait for that item.
					if (thread != Thread.CurrentThread)
					{
						thread.Join();
					}
				}
			}
		}

		public void Dispose()
		{
			this.End(false);
		}

		private void Run()
		{
			while (true)
			{
				WorkItem item;
				lock (this.syncRoot)
				{
					while (this.queue.Count == 0 && !this.ended)
					{
						Monitor.Wait(this.syncRoot);
					}
					if (this.ended)
					{
						return;
					}
					item = this.queue.Dequeue();
				}
				item.Callback(item.State);
			}
		}
	}
}
