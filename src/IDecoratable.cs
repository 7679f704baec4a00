using UnityEngine;

/// <summary>
/// A dish that takes the decoration chosen for its recipe.
/// </summary>
public interface IDecoratable
{
    void ApplyDecoration(GameObject decoration);
    RecipeBase GetRecipe();
}
