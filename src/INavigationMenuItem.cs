/// <summary>
/// A menu or popup on MainMenuNavigationController's stack: Back goes to the top one, which
/// reports when it has closed.
/// </summary>
public interface INavigationMenuItem
{
    event System.Action<INavigationMenuItem> OnClosed;
    void OnBackButtonPressed();
}
