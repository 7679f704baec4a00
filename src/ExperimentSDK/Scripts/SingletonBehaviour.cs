/*
 * Lazy per-type singleton. It returns a cached instance, or one found in the scene, or a new
 * hidden GameObject that carries the component.
 */
using UnityEngine;

namespace ExperimentSDK.Scripts
{
    public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T _instance;

        public static T GetInstance()
        {
            // Unity's overloaded == treats destroyed objects as null, so a destroyed instance is
            // looked up or recreated.
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();

                if (_instance == null)
                {
                    _instance = new GameObject
                    {
                        name = typeof(T).ToString(),
                        hideFlags = HideFlags.HideAndDontSave,
                    }.AddComponent<T>();
                }
            }
            
            return _instance;
        }
    }
}
