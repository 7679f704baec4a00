public static class Easings
{
    /// <summary>
    /// Accelerates over the first half and decelerates over the second: 0 at 0, 0.5 at 0.5, 1 at 1
    /// and past it (a move's last step passes 1).
    /// </summary>
    public static float QuadraticEaseInOut(float p)
    {
        return p < 0.5f ? 2f * p * p : p >= 1f ? 1f : -2f * p * p + 4f * p - 1f;
    }
}
