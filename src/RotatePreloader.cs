/*
 * Spins this object about its own local z axis every frame.
 */
using UnityEngine;

public class RotatePreloader : MonoBehaviour
{
       private Transform _transform;
       [SerializeField]
       private float speed = 1f;

       public void Awake()
       {
              _transform = GetComponent<Transform>();
       }
       public void Update()
       {
              // Multiplying by deltaTime makes speed mean degrees per second, so 90 gives a
              // quarter turn each second.
              _transform.Rotate(Vector3.forward,speed * Time.deltaTime);
       }
}
