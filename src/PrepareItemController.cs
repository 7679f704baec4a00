/*
 * Base for preparation minigame items: subclasses implement Init and Complete and call Finish to
 * raise OnFinished.
 */
using System;
using UnityEngine;
public abstract class PrepareItemController : MonoBehaviour
{
    public event Action OnFinished;
    protected bool _isFinished = false;
    public abstract void Init();
    protected void Finish()
    {
        OnFinished?.Invoke();
    }
    protected abstract void Complete();
}
