/// <summary>
/// Names the two kinds of dish that can be made: porridge or pie.
/// </summary>
public enum DishType
{
    Porridge,
    Pie
}
