using System;

/// <summary>
/// A reminder: one of its message keys is shown ShowAfterDays after the game is left, and again
/// every ShowAfterDays when Continuous.
/// </summary>
[Serializable]
public class NotificationDesc
{
    public bool Continuous;
    public string[] MessageKeys;
    public int ShowAfterDays;
}
