/*
 * Serializable pair of a system name and a count, so it can be edited in Unity's inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class EmissionParameters
{
    public string systemName;
    public int count;
}
