/*
 * Runs queued actions inside a persistent MonoBehaviour's Update, at most once every 0.1 s of real
 * time, so that posted work touches Unity objects from the main loop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ExperimentSDK.Scripts
{
   internal class MainThread : SingletonBehaviour<MainThread>
    {
        private float _nextExecutionRealtime = 0;

        private readonly Queue<Action> _queue = new Queue<Action>();

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        public static void Post(Action action)
        {
            GetInstance()._queue.Enqueue(action);
        }

        protected void Update()
        {
            // Invoke only 1 times in 100 milliseconds
            if (!(Time.realtimeSinceStartup >= _nextExecutionRealtime)) 
                return;
            
            // Actions posted while the queue is being drained also run in this pass. Null entries
            // are skipped.
            while (_queue.Count > 0)
            {
                _queue.Dequeue()?.Invoke();
            }
            
            // Real time is used, so a timeScale of 0 does not stop the queue.
            _nextExecutionRealtime = Time.realtimeSinceStartup + 0.1f;
        }
    }
}
