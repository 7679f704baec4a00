/// <summary>
/// The two outcomes of an ad: it was shown, or it failed.
/// </summary>
public enum AdsResult
{
    SHOWN,
    FAILED
}
