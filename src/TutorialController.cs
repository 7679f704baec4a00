/*
 * Base class for tutorial hands. It tracks the one active tutorial and a separate tutorial handler
 * in static fields, and exposes a global tutorialLocked flag. Subclasses call base.Init to
 * register themselves and override Finish to clean up while still calling base. FinishAndReset
 * runs Finish and then clears the lock.
 */
using UnityEngine;

public abstract class TutorialController : MonoBehaviour
{
    public static ITutorialHandler CurrentTutorialObject => _tutorialHandler;
    public static TutorialController CurrentTutorial => _currentTutorial;

    /// <summary>
    /// FinishAndReset sets this to false; nothing in this class sets it to true.
    /// </summary>
    public static bool tutorialLocked;

    public GameObject Hand => _hand;

    private static TutorialController _currentTutorial = null;
    /// <summary>
    /// Set only through SetTutorialObject and independent of _currentTutorial; Finish does not
    /// clear it.
    /// </summary>
    private static ITutorialHandler _tutorialHandler;

    [SerializeField] private GameObject _hand;

    protected SpriteRenderer spriteRenederer;

    public virtual void Init(ITutorialHandler interactableObjectController)
    {
        _currentTutorial = this;
    }

    /// <summary>
    /// The Finish method implements children cleanup.
    /// </summary>
    public virtual void Finish()
    {
        _currentTutorial = null;
    }

    public void FinishAndReset()
    {
        Finish();
        tutorialLocked = false;
    }

    public static void SetTutorialObject(ITutorialHandler tutorialHandler)
    {
        _tutorialHandler = tutorialHandler;
    }

    protected void ResetScale()
    {
        // Divides by the hand's world x scale so the world scale becomes 1. For example, a local
        // scale of 1 under a parent scaled by 2 gives 0.5. Only the x axis is measured, and the
        // result is applied to all three axes.
        float newScale = Hand.transform.localScale.x / Hand.transform.lossyScale.x;
        Hand.transform.localScale = new Vector3(newScale, newScale, newScale);
    }
}
