/*
 * Serializable group of product settings under one bonus id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Bonus
{
    public string bonusId;
    public List<ProductSettings> products;
}
