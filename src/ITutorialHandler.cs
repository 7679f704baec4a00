/// <summary>
/// An object that the idle hints point at: first a shake, then the tutorial.
/// </summary>
public interface ITutorialHandler
{
    void ShowTutorial();
    void Shake();
    void HideTutorial();
}
