/*
 * Serializable record that ties a name and a pie session number to a list of items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PieOpenStep
{
    public string name;
    public int pieSessionNumber;
    public List<ItemSettings> items;
}
