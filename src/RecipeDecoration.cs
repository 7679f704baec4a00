/*
 * Serializable pairing of a recipe asset with a decoration prefab.
 */
using System;
using UnityEngine;

[Serializable]
public class RecipeDecoration
{
    public RecipeBase Recipe;
    public GameObject DecorPrefab;
}
