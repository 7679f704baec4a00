/*
 * Races an asynchronous operation against a one-shot timer. The wrapper operation mirrors the
 * inner result if the inner operation settles first. Otherwise it calls onTimeout and fails with
 * "timeout". The inner operation is not cancelled, and its later result is ignored because only
 * the Try* setters are used. TimerDelayResult is the timer: it completes once after the delay and
 * disposes its System.Threading.Timer when it completes, is cancelled or is disposed.
 */
using System;
using System.Threading;
using UnityFx.Async;

namespace ExperimentSDK.Util
{
    public static class TimeoutAsync
    {
        public delegate IAsyncOperation timeoutDelegate();
        
        public static IAsyncOperation Run(timeoutDelegate operation, int timeoutMs, Action onTimeout = null)
        {
            var isFinished = false;
            
            var op = new AsyncCompletionSource();
            
            // Called synchronously, so the inner work starts before the timer does.
            var internalOp = operation();
            internalOp.AddCompletionCallback( a =>
            {
                isFinished = true;
                
                if (a.Exception != null)
                {
                    op.TrySetException(a.Exception);    
                }
                else
                {
                    op.TrySetCompleted();
                }
            });

            // A System.Threading.Timer fires on a thread-pool thread, not on Unity's main thread.
            var timeoutResult = new TimerDelayResult(timeoutMs);
            timeoutResult.AddCompletionCallback(_ =>
            {
                // TryAddCompletionCallback returns false when the inner operation has already
                // completed, which covers a completion that arrives before its callback has set
                // isFinished.
                if (isFinished || internalOp == null || (internalOp.TryAddCompletionCallback(__ => {}) == false)) 
                    return;
                
                onTimeout?.Invoke();
                op.TrySetException(new Exception("timeout"));
            });
            
            return op;
        }
    }
    
    /// <summary>
    /// Completes itself once, with completedSynchronously set to false, when the delay elapses. The
    /// period is Infinite, so the timer never repeats.
    /// </summary>
    public class TimerDelayResult : AsyncResult
    {
        private readonly Timer _timer;

        public TimerDelayResult(int millisecondsDelay) : base(AsyncOperationStatus.Running)
        {
            _timer = new Timer(state => (state as TimerDelayResult).TrySetCompleted(false), this, millisecondsDelay, Timeout.Infinite);
        }

        protected override void OnCompleted()
        {
            _timer.Dispose();
            base.OnCompleted();
        }

        protected override void OnCancel()
        {
            _timer.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
