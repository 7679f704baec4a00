using UnityEngine;

/// <summary>
/// An object that TouchInputProcess hands a touch to, once its collider was hit.
/// </summary>
public interface IInputHandler
{
    bool IsLocked { get; }
    void OnTouchStarted(Vector2 position);
    void OnTouchFinished();
    void OnDrag(Vector2 previousPosition, Vector2 position);
    void OnHold(Vector2 position);
}
