/// <summary>
/// Names the two directions a cut stage can take: vertical or horizontal.
/// </summary>
public enum CutStageType
{
    Vertical,
    Horizontal
}
