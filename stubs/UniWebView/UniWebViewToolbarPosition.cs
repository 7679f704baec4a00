/// The position of the toolbar.
public enum UniWebViewToolbarPosition
{
    /// Top
    Top,

    /// Bottom
    Bottom
}
