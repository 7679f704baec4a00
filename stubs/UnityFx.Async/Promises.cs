// Stand-in for UnityFx.Async.Promises (promise-style extensions of UnityFx.Async, not rebuilt):
// Then, Catch and Finally, each returning a new operation. Written from the project's callers.
// A failure skips Then and reaches the next Catch with the original exception; an exception thrown
// inside a continuation rejects the returned operation.
using System;

namespace UnityFx.Async.Promises
{
	public static class PromiseExtensions
	{
		public static IAsyncOperation Then(this IAsyncOperation op, Action successCallback) =>
			Continue(op, (_, result) => { successCallback(); result.TrySetCompleted(); });

		/// <summary>Chains: the returned operation settles as the one the callback returns.</summary>
		public static IAsyncOperation Then(this IAsyncOperation op, Func<IAsyncOperation> successCallback) =>
			Continue(op, (_, result) => Forward(successCallback(), result));

		public static IAsyncOperation Then<T>(this IAsyncOperation<T> op, Action<T> successCallback) =>
			Continue(op, (x, result) => { successCallback(((IAsyncOperation<T>)x).Result); result.TrySetCompleted(); });

		public static IAsyncOperation Then<T>(this IAsyncOperation<T> op, Func<T, IAsyncOperation> successCallback) =>
			Continue(op, (x, result) => Forward(successCallback(((IAsyncOperation<T>)x).Result), result));

		/// <summary>Calls the callback with the error of a failed (or canceled) operation; the returned operation then succeeds.</summary>
		public static IAsyncOperation Catch(this IAsyncOperation op, Action<Exception> errorCallback)
		{
			var result = new AsyncCompletionSource();
			op.AddCompletionCallback(x =>
			{
				try
				{
					if (!x.IsCompletedSuccessfully)
						errorCallback(x.Exception);

					result.TrySetCompleted();
				}
				catch (Exception e)
				{
					result.TrySetException(e);
				}
			});
			return result;
		}

		/// <summary>Calls the action however the operation ends; the returned operation then ends the same way.</summary>
		public static IAsyncOperation Finally(this IAsyncOperation op, Action action)
		{
			var result = new AsyncCompletionSource();
			op.AddCompletionCallback(x =>
			{
				try
				{
					action();
					Forward(x, result);
				}
				catch (Exception e)
				{
					result.TrySetException(e);
				}
			});
			return result;
		}

		// Runs onSuccess when op succeeds; passes a failure on untouched.
		private static IAsyncOperation Continue(IAsyncOperation op, Action<IAsyncOperation, AsyncCompletionSource> onSuccess)
		{
			var result = new AsyncCompletionSource();
			op.AddCompletionCallback(x =>
			{
				if (!x.IsCompletedSuccessfully)
				{
					Forward(x, result);
					return;
				}

				try
				{
					onSuccess(x, result);
				}
				catch (Exception e)
				{
					result.TrySetException(e);
				}
			});
			return result;
		}

		// Settles result as op settles.
		private static void Forward(IAsyncOperation op, AsyncCompletionSource result)
		{
			op.AddCompletionCallback(x =>
			{
				if (x.IsCompletedSuccessfully)
					result.TrySetCompleted();
				else if (x.IsCanceled)
					result.TrySetCanceled();
				else
					result.TrySetException(x.Exception);
			});
		}
	}
}
