/*
 * Sizes an orthographic camera so the background sprite fills it: wider screens fit the width,
 * others fit the height.
 */
using UnityEngine;

public class CameraInitializer : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _background;

    void Awake()
    {
        Camera camera = GetComponent<Camera>();

        if (camera != null)
        {
            float currentAspectRatio = _background.bounds.size.x / _background.bounds.size.y;

            // Example: a 20×10 background (aspect 2) on a 2.5 screen gives 20 / 2.5 / 2 = 4; on a
            // 1.5 screen it gives 10 / 2 = 5.
            if (camera.aspect > currentAspectRatio)
            {
                camera.orthographicSize = _background.bounds.size.x / camera.aspect / 2;
            }
            else
            {
                camera.orthographicSize = _background.bounds.size.y / 2;
            }
        }
    }
}
