/*
 * Holds a serialized fade texture and stores itself in a private field in Start; its static
 * LoadScene has an empty body.
 */
using UnityEngine;

namespace Core.SceneManagement
{
    public class SceneLoadingManager : MonoBehaviour
    {
        private SceneLoadingManager _instance;

        [SerializeField]
        private Texture fadeTexture;

        private void Start()
        {
            _instance = this;
        }

        public static void LoadScene()
        {
        }
    }
}
