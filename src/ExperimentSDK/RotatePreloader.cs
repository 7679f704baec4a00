/*
 * Spins the object every frame using the transform cached in Awake.
 */
using UnityEngine;

namespace ExperimentSDK
{
    public class RotatePreloader : MonoBehaviour
    {
        private Transform _transform;
        [SerializeField] private float speed = 1;

        public void Awake()
        {
            _transform = GetComponent<Transform>();
        }

        public void Update()
        {
            // Turns speed degrees per second; 90 gives a quarter turn each second.
            _transform.Rotate(Vector3.forward, speed * Time.deltaTime);
        }
    }
}
