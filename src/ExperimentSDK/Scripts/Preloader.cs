/*
 * Wraps the loading overlay prefab: one hidden, persistent instance, toggled by Show and Hide.
 * Both go through MainThread, so they take effect on a later Update, in the order they were
 * called.
 */
using UnityEngine;

namespace ExperimentSDK.Scripts
{
    internal sealed class Preloader
    {
        private readonly GameObject _preloaderInstance;
        
        /// <summary>
        /// Uses Resources.Load and Instantiate, so the constructor must run on the main thread.
        /// ExperimentManager therefore creates it through MainThread.Post.
        /// </summary>
        public Preloader()
        {
            var preloaderPrefab = Resources.Load<GameObject>("[EXP Preloader]");
            _preloaderInstance = Object.Instantiate(preloaderPrefab);
            _preloaderInstance.SetActive(false);
            // Hidden from the hierarchy and not saved with scenes. DontDestroyOnLoad keeps it
            // across scene loads.
            _preloaderInstance.hideFlags = HideFlags.HideAndDontSave;
            
            Object.DontDestroyOnLoad(_preloaderInstance);
        }

        public void Show()
        {
            MainThread.Post(() => 
            {
                _preloaderInstance.SetActive(true);    
            });
        }

        public void Hide()
        {
            MainThread.Post(() => 
            {
                _preloaderInstance.SetActive(false);    
            });
        }
    }
}
