/*
 * Empty ScriptableObject base for recipe assets such as the pie recipe.
 */
using UnityEngine;

public class RecipeBase : ScriptableObject
{
}
