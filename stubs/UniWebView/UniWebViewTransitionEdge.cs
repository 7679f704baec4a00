using UnityEngine;

/// Defines the edges of a transition move from or to.
public enum UniWebViewTransitionEdge
{
    /// None
    None,

    /// Top of the screen.
    Top,

    /// Left of the screen.
    Left,

    /// Bottom of the screen.
    Bottom,

    /// Right of the screen.
    Right
}
