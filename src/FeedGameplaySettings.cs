/*
 * Holds the designer-set gameplay data for the feeding game as a Unity asset: products, animals,
 * unlock steps, pie-session unlocks, premium items, bonuses and porridge colours. Its properties
 * and lookups scan these lists in order and build a new list on each read, so callers can add or
 * remove entries without changing the asset's own lists. Several queries combine the settings with
 * saved state from FeedPlayerProgress.Instance and with Timer, so those must be ready before they
 * are read. Lookups that find nothing return null rather than an empty list.
 */
using System.Collections.Generic;
using Core;
using Core.Gameplay;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class FeedGameplaySettings : ScriptableObject
{
    
    public List<ItemSettings> products;
    public List<AnimalSettings> animals;
    public List<OpenStep> levelsOpenLogic;
    
    
    public List<OpenStep> fullVersionSteps;
    public List<PieOpenStep> itemsOpenLogicPie;
    public List<ItemSettings> itemsPremium;
    
    public List<Bonus> bonuses;
    public List<Color> porridgeColors;
    public List<string> OpenedProductsIdsOnStart
    {
        get
        {
            List<string> r = new List<string>();
            foreach (var product in products)
            {
                if (product.IsOpenedOnStart)
                {
                    r.Add(product.ItemId);
                }
            }

            return r;
        }
    }
    
    public List<string> OpenedAnimalsIdsOnStart
    {
        get
        {
            List<string> r = new List<string>();
            foreach (var animal in animals)
            {
                if (animal.IsOpenedOnStart)
                {
                    r.Add(animal.AnimalId);
                }
            }

            return r;
        }
    }

    public AnimalSettings GetAnimal(string animalId)
    {
        foreach (var animalSettings in animals)
        {
            if (animalSettings.AnimalId.Equals(animalId))
            {
                return animalSettings;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Returns a copy of the items of the first pie step whose session number matches, or null when
    /// no step matches.
    /// </summary>
    public List<ItemSettings> GetItemsToOpenForPieSession(int pieSession)
    {
        foreach (var product in itemsOpenLogicPie)
        {
            if (product.pieSessionNumber == pieSession)
            {
                return new List<ItemSettings>(product.items);
            }
        }

        return null;
    }

    public List<ItemSettings> GetItemsToOpenForPremium()
    {
        return new List<ItemSettings>(itemsPremium);
    }

    /// <summary>
    /// Ids from every full-version step come first, then premium item ids; duplicates are kept.
    /// </summary>
    public List<string> FullVersionProductsIds
    {
        get
        {
            List<string> r = new List<string>();

            foreach (var step in fullVersionSteps)
            {
                foreach (var product in step.products)
                {
                    r.Add(product.ItemId);
                }
            }

            foreach (var product in itemsPremium)
            {
                r.Add(product.ItemId);
            }

            return r;
        }
    }

    /// <summary>
    /// Level steps come first, then full-version steps, so index order follows that sequence.
    /// </summary>
    public List<OpenStep> AllOpenSteps
    {
        get
        {
            var r = new List<OpenStep>(levelsOpenLogic);
            r.AddRange(fullVersionSteps);
            return r;
        }
    }

    public List<OpenStep> SimpleOpenSteps
    {
        get
        {
            var r = new List<OpenStep>(levelsOpenLogic);
            return r;
        }
    }

    public List<OpenStep> FullVersionOpenSteps
    {
        get
        {
            var r = new List<OpenStep>(fullVersionSteps);
            return r;
        }
    }
    
    /// <summary>
    /// Returns the step after the last opened animal in level order. Example: with steps A, B, C
    /// and A and B opened, i=0 picks B, i=1 picks C, so C is returned. The final step is never
    /// tested because it has no successor, and the result is null when none of the earlier animals
    /// is opened.
    /// </summary>
    public OpenStep GetOpenStepForCompletedAnimal()
    {
        OpenStep animalOpenStep = null;
        
        for(int i = 0; i < levelsOpenLogic.Count - 1; i++)
        {
            if (FeedPlayerProgress.Instance.IsAnimalOpened(levelsOpenLogic[i].animal.AnimalId))
            {
                animalOpenStep = levelsOpenLogic[i+1];
            }
        }

        return animalOpenStep;
    }
    
    /// <summary>
    /// When several steps share the animal id, the loop keeps overwriting, so the last match wins;
    /// null if none match.
    /// </summary>
    public OpenStep GetOpenStepForAnimal(string animalId)
    {
        OpenStep animalOpenStep = null;
        
        for(int i = 0; i < levelsOpenLogic.Count; i++)
        {
            if (levelsOpenLogic[i].animal.AnimalId.Equals(animalId))
            {
                animalOpenStep = levelsOpenLogic[i];
            }
        }

        return animalOpenStep;
    }

    /// <summary>
    /// Collects opened animals whose timer still has time left. It returns null as soon as any
    /// opened animal has no time left, and also when no animal is opened. Example: two opened
    /// animals, one with zero seconds remaining, give null.
    /// </summary>
    public List<AnimalSettings> AllFedup
    {
        get
        {
            var r = new List<AnimalSettings>();
            foreach (AnimalSettings animal in animals)
            {
                if (FeedPlayerProgress.Instance.IsAnimalOpened(animal.AnimalId))
                {
                    if (Timer.TimeRemains(animal.AnimalId).TotalSeconds > 0)
                    {
                        r.Add(animal);
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            if (r.Count > 0)
            {
                return r;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Opened animals that were not just opened; unlike AllFedup, an empty result is an empty list,
    /// not null.
    /// </summary>
    public List<AnimalSettings> AnimalsToWash {
        get
        {
            List<AnimalSettings> r = new List<AnimalSettings>();
            
            foreach (AnimalSettings animal in animals)
            {
                Debug.LogFormat(">>>>>> {0} {1} {2}", animal.AnimalId, FeedPlayerProgress.Instance.IsAnimalOpened(animal.AnimalId), !FeedPlayerProgress.Instance.IsAnimalJustOpened(animal.AnimalId));
                
                if (FeedPlayerProgress.Instance.IsAnimalOpened(animal.AnimalId) && !FeedPlayerProgress.Instance.IsAnimalJustOpened(animal.AnimalId))
                {
                    r.Add(animal);
                }
            }

            return r;
        }
    }

    /// <summary>
    /// True when any full-version step's animal has this id.
    /// </summary>
    public bool IsAnimalInFullVersion(string animalId)
    {
        List<string> r = new List<string>();
        foreach (var step in fullVersionSteps)
        {
            r.Add(step.animal.AnimalId);
        }

        return r.Contains(animalId);
    }
}
