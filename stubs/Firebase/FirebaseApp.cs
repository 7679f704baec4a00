// Stand-in for the Firebase Unity SDK's app core (FirebaseApp, DependencyStatus): the dependency check
// answers Available at once. Its task runs a continuation on the caller's thread, and while it runs,
// task continuations started inside it (e.g. Remote Config's fetch) run inline too, so no callback of
// the game leaves the main loop thread.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus { Available, UnavailableOther }

	public static class FirebaseApp
	{
		public static InlineTask<DependencyStatus> CheckAndFixDependenciesAsync()
		{
			return new InlineTask<DependencyStatus>(DependencyStatus.Available);
		}
	}

	/// <summary>A completed task whose continuations run at once on the calling thread.</summary>
	public class InlineTask<T> : Task<T>
	{
		public InlineTask(T result) : base(() => result)
		{
			RunSynchronously(InlineScheduler.Instance);
		}

		public new Task ContinueWith(Action<Task<T>> continuation)
		{
			return base.ContinueWith(continuation, CancellationToken.None, TaskContinuationOptions.None, InlineScheduler.Instance);
		}
	}

	internal sealed class InlineScheduler : TaskScheduler
	{
		public static readonly InlineScheduler Instance = new InlineScheduler();
		protected override void QueueTask(Task task) { TryExecuteTask(task); }
		protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) { return TryExecuteTask(task); }
		protected override IEnumerable<Task> GetScheduledTasks() { return Array.Empty<Task>(); }
	}
}
