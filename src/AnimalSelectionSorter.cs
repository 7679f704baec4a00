/*
 * Reorders the animal tiles on screen when the full version is not owned: opened animals come
 * first, then locked full-version animals, then the other locked ones. Only positions move. The
 * slot positions are read in child order and handed out again in sorted order, so sibling order
 * stays unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class AnimalSelectionSorter : MonoBehaviour
{
    private void Start()
    {
        if (IAPController.Instance.IsProductPurchased("FullVersion"))
        {
            return;
        }

        var positions = new List<Vector3>();
        var animals = new List<AnimalData>();

        var childCount = transform.childCount;
        for (var i = 0; i < childCount; i++)
        {
            var button = transform.GetChild(i).GetComponent<AnimalButton>();
            if (button == null)
            {
                continue;
            }

            // Order is the child index, which breaks ties within each group.
            animals.Add(new AnimalData { Order = i, Button = button });
            positions.Add(button.transform.localPosition);
        }

        animals.Sort(new AnimalSorter());

        for (var i = 0; i < animals.Count; i++)
        {
            animals[i].Button.transform.localPosition = positions[i];
        }
    }

    private class AnimalSorter : IComparer<AnimalData>
    {
        /// <summary>
        /// Example: an opened animal at index 2 scores 98, a locked full-version animal at index 0
        /// scores 0, and another locked animal at index 1 scores -101. The three bands stay apart
        /// while indices are below 100.
        /// </summary>
        public static int CalculateWeight(string animalId, int order)
        {
            if (FeedPlayerProgress.Instance.IsAnimalOpened(animalId))
            {
                return 100 - order;
            }
            
            if (!GameplaySettings.Instance.feedGameplaySettings.IsAnimalInFullVersion(animalId))
            {
                return -100 - order;
            }
            
            return -order;
        }
        
        public int Compare(AnimalData x, AnimalData y)
        {
            // Subtracting x's weight from y's sorts by descending weight.
            return CalculateWeight(y.Button.AnimalId, y.Order) - CalculateWeight(x.Button.AnimalId, x.Order);
        }
    }

    private struct AnimalData
    {
        public int Order;
        public AnimalButton Button;
    }
}
