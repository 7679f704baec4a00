// Stand-in for UnityFx.Async (a promise library, not rebuilt): operations that complete once with
// success, an error or cancellation, and completion sources to settle them. Written from the
// project's callers. Completion callbacks run synchronously on the thread that completes the
// operation (the game completes its operations on the main loop); a callback added after completion
// runs at once. If callbacks throw, the rest still run and the first error is rethrown to the
// completing caller, except on a thread-pool thread (a System.Threading.Timer completion), where it
// is written to the error output, as an unhandled exception there would end the process.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace UnityFx.Async
{
	public enum AsyncOperationStatus
	{
		Created,
		Scheduled,
		Running,
		RanToCompletion,
		Faulted,
		Canceled
	}

	public interface IAsyncOperation
	{
		AsyncOperationStatus Status { get; }
		/// <summary>The error of a faulted operation, an OperationCanceledException if canceled, else null.</summary>
		Exception Exception { get; }
		bool IsCompleted { get; }
		bool IsCompletedSuccessfully { get; }
		bool IsFaulted { get; }
		bool IsCanceled { get; }
		void AddCompletionCallback(Action<IAsyncOperation> action);
		/// <summary>Returns false, and does not call the action, if the operation has already completed.</summary>
		bool TryAddCompletionCallback(Action<IAsyncOperation> action);
	}

	public interface IAsyncOperation<TResult> : IAsyncOperation
	{
		TResult Result { get; }
	}

	public interface IAsyncCompletionSource
	{
		bool TrySetCompleted();
		bool TrySetException(Exception exception);
		bool TrySetCanceled();
	}

	public interface IAsyncCompletionSource<TResult>
	{
		bool TrySetResult(TResult result);
		bool TrySetException(Exception exception);
		bool TrySetCanceled();
	}

	public class AsyncResult : IAsyncOperation, IDisposable
	{
		private readonly object _lock = new object();
		private List<Action<IAsyncOperation>> _callbacks = new List<Action<IAsyncOperation>>();
		private volatile AsyncOperationStatus _status;
		private Exception _exception;

		public AsyncResult() : this(AsyncOperationStatus.Created) { }

		public AsyncResult(AsyncOperationStatus status)
		{
			_status = status;
		}

		public AsyncOperationStatus Status => _status;
		public Exception Exception => _exception;
		public bool IsCompleted => _status >= AsyncOperationStatus.RanToCompletion;
		public bool IsCompletedSuccessfully => _status == AsyncOperationStatus.RanToCompletion;
		public bool IsFaulted => _status == AsyncOperationStatus.Faulted;
		public bool IsCanceled => _status == AsyncOperationStatus.Canceled;

		public static AsyncResult FromException(Exception exception)
		{
			var result = new AsyncResult();
			result.TrySetException(exception);
			return result;
		}

		public static AsyncResult<T> FromResult<T>(T value)
		{
			var result = new AsyncResult<T>();
			result.TrySetResult(value);
			return result;
		}

		public void AddCompletionCallback(Action<IAsyncOperation> action)
		{
			if (!TryAddCompletionCallback(action))
				action(this);
		}

		public bool TryAddCompletionCallback(Action<IAsyncOperation> action)
		{
			if (action == null)
				throw new ArgumentNullException(nameof(action));

			lock (_lock)
			{
				if (IsCompleted)
					return false;

				var context = UnityEngine.Host.MainThreadContext;
				_callbacks.Add(!UnityEngine.Host.OnMainThread ? action : op =>
				{
					// As in Unity, a callback registered on the main thread runs there, even when the
					// operation completes on another thread (a timer, a socket).
					if (UnityEngine.Host.OnMainThread) action(op);
					else context.Post(_ => action(op), null);
				});
				return true;
			}
		}

		/// <summary>Asks a running operation to stop: calls OnCancel, which a subclass overrides.</summary>
		public void Cancel()
		{
			if (!IsCompleted)
				OnCancel();
		}

		protected bool TrySetRunning()
		{
			lock (_lock)
			{
				if (_status >= AsyncOperationStatus.Running)
					return false;

				_status = AsyncOperationStatus.Running;
				return true;
			}
		}

		protected bool TrySetCompleted() => TrySetCompleted(false);

		protected bool TrySetCompleted(bool completedSynchronously) => TryComplete(AsyncOperationStatus.RanToCompletion, null, null);

		protected bool TrySetException(Exception exception) =>
			TryComplete(AsyncOperationStatus.Faulted, exception ?? throw new ArgumentNullException(nameof(exception)), null);

		protected bool TrySetCanceled() => TryComplete(AsyncOperationStatus.Canceled, new OperationCanceledException(), null);

		/// <summary>Settles the operation once; setResult stores a result before the status is published.</summary>
		internal bool TryComplete(AsyncOperationStatus status, Exception exception, Action setResult)
		{
			List<Action<IAsyncOperation>> callbacks;

			lock (_lock)
			{
				if (IsCompleted)
					return false;

				setResult?.Invoke();
				_exception = exception;
				_status = status;
				callbacks = _callbacks;
				_callbacks = null;
			}

			OnCompleted();

			ExceptionDispatchInfo error = null;

			foreach (var action in callbacks)
			{
				try
				{
					action(this);
				}
				catch (Exception e)
				{
					error = error ?? ExceptionDispatchInfo.Capture(e);
				}
			}

			if (error != null && System.Threading.Thread.CurrentThread.IsThreadPoolThread)
				Console.Error.WriteLine(error.SourceException);
			else
				error?.Throw();

			return true;
		}

		/// <summary>Called once when the operation completes, before its callbacks run.</summary>
		protected virtual void OnCompleted() { }

		protected virtual void OnCancel() { }

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing) { }
	}

	public class AsyncResult<TResult> : AsyncResult, IAsyncOperation<TResult>
	{
		private TResult _result;

		public AsyncResult() { }

		public AsyncResult(AsyncOperationStatus status) : base(status) { }

		public TResult Result
		{
			get
			{
				if (!IsCompletedSuccessfully)
					throw new InvalidOperationException("The operation has no result (status " + Status + ").", Exception);

				return _result;
			}
		}

		protected internal bool TrySetResult(TResult result) =>
			TryComplete(AsyncOperationStatus.RanToCompletion, null, () => _result = result);
	}

	public class AsyncCompletionSource : AsyncResult, IAsyncCompletionSource
	{
		public new bool TrySetCompleted() => base.TrySetCompleted();
		public new bool TrySetException(Exception exception) => base.TrySetException(exception);
		public new bool TrySetCanceled() => base.TrySetCanceled();
	}

	public class AsyncCompletionSource<TResult> : AsyncResult<TResult>, IAsyncCompletionSource<TResult>
	{
		public new bool TrySetResult(TResult result) => base.TrySetResult(result);
		public new bool TrySetException(Exception exception) => base.TrySetException(exception);
		public new bool TrySetCanceled() => base.TrySetCanceled();
	}
}
