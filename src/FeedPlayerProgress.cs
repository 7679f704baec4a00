/*
 * Keeps the feeding game's progress: which products and animals are opened, which are newly
 * opened, and which animal ids are listed in animalsToFeed. Instance loads it once as JSON from
 * the "FeedPlayerProgress" PlayerPrefs key, or builds it from the start settings. It then closes
 * animals opened for ads and opens the products of every open step whose animal is open. Changes
 * stay in memory until Sync writes that key without saving to disk, or SyncAndWrite writes and
 * saves at once. A separate "Snapshot" key holds a copy that ResetToLastSnapshot can swap in as
 * the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Gameplay;
using UnityEngine;

/// <summary>
/// JsonUtility writes the three public lists; the events and the static instance are not part of
/// the saved JSON.
/// </summary>
[Serializable]
public class FeedPlayerProgress : IPlayerProgress
{
    /// <summary>
    /// Set by Instance on first read and replaced by ResetToLastSnapshot when a snapshot is stored.
    /// </summary>
    private static FeedPlayerProgress _instance;

    public List<ProductProgress> products = new List<ProductProgress>();
    public List<AnimalProgress> animals = new List<AnimalProgress>();
    /// <summary>
    /// Ids added by AddAnimalToWash and read by IsAnimalNeedWashing; AddAnimalToWash never adds an
    /// id twice.
    /// </summary>
    public List<string> animalsToFeed = new List<string>();

    /// <summary>
    /// Starts new progress from the ids GameplaySettings lists as open on start; these animals
    /// begin Unlocked and not just opened.
    /// </summary>
    public FeedPlayerProgress()
    {
        products = new List<ProductProgress>();
        foreach (var item in GameplaySettings.Instance.feedGameplaySettings.OpenedProductsIdsOnStart)
        {
            products.Add(new ProductProgress(item));
        }

        animals = new List<AnimalProgress>();
        foreach (var item in GameplaySettings.Instance.feedGameplaySettings.OpenedAnimalsIdsOnStart)
        {
            animals.Add(new AnimalProgress(item, false, AnimalProgress.UnlockType.Unlocked));
        }
    }

    public event Action<AnimalSettings> OnAnimalOpened;
    public event Action<ProductSettings> OnProductsOpened;

    /// <summary>
    /// Builds a new list on each read from the entries whose isOpened is set, so adding to the
    /// returned list changes nothing.
    /// </summary>
    public List<string> openedProducts
    {
        get
        {
            var result = new List<string>();

            foreach (var item in products)
            {
                if (item.isOpened)
                {
                    result.Add(item.productId);
                }
            }
                    
            return result;
        }
    }

    /// <summary>
    /// Counts every state but Closed, so an animal OpenedForAds is opened here until
    /// RestoreAdsAnimals closes it.
    /// </summary>
    public List<string> openedAnimals
    {
        get
        {
            var result = new List<string>();

            foreach (var item in animals)
            {
                if (item.unlockType != AnimalProgress.UnlockType.Closed)
                {
                    result.Add(item.animalId);
                }
            }
                    
            return result;
        }
    }

    public static FeedPlayerProgress Instance
    {
        get
        {
            if (_instance == null)
            {
                // A missing or empty key means there is no saved progress, and the start settings
                // are used instead.
                var jsonProgress = PlayerPrefs.GetString("FeedPlayerProgress");
                if (!string.IsNullOrEmpty(jsonProgress))
                {
                    var playerProgress = JsonUtility.FromJson<FeedPlayerProgress>(jsonProgress);
                    // Ad unlocks do not survive a reload: OpenedForAds entries come back Closed.
                    playerProgress.RestoreAdsAnimals();
                    _instance = playerProgress;
                }

                if (_instance == null)
                {
                    _instance = new FeedPlayerProgress();
                }

                // Runs on loaded and new progress alike, before the instance is first returned.
                _instance.CorrectOpenedProducts();
            }

            return _instance;
        }
    }

    /// <summary>
    /// For each open step whose animal is opened, opens each of its products not yet opened,
    /// without marking them just opened. The IsAnimalOpened and IsProductOpened calls can
    /// themselves add entries when the full version is owned.
    /// </summary>
    private void CorrectOpenedProducts()
    {
        var openSteps = GameplaySettings.Instance.feedGameplaySettings.AllOpenSteps;
        foreach (var openStep in openSteps)
        {
            if (IsAnimalOpened(openStep.animal.AnimalId))
            {
                foreach (var product in openStep.products)
                {
                    if (!IsProductOpened(product.ItemId))
                    {
                        var productsToOpen = new List<ItemSettings>();
                        productsToOpen.Add(product);
                        OpenProducts(productsToOpen, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// When IAPController reports "FullVersion" as purchased, a product not yet opened gets a new
    /// ProductProgress entry before the check. The result is whether product.Id is then among the
    /// opened products. Nothing is saved here.
    /// </summary>
    public bool IsProductOpened(InteractableObjectController product)
    {
        if (IAPController.Instance.IsProductPurchased("FullVersion") && !openedProducts.Contains(product.Id))
        {
            products.Add(new ProductProgress(product.Id));
        }

        return openedProducts.Contains(product.Id);
    }
    
    /// <summary>
    /// Same as the overload above, taking the id directly.
    /// </summary>
    public bool IsProductOpened(string productId)
    {
        if (IAPController.Instance.IsProductPurchased("FullVersion") && !openedProducts.Contains(productId))
        {
            products.Add(new ProductProgress(productId));
        }
        
        return openedProducts.Contains(productId);
    }
    
    /// <summary>
    /// With "FullVersion" purchased, an animal that is not opened is added as Unlocked and not just
    /// opened before the check.
    /// </summary>
    public bool IsAnimalOpened(string animalId)
    {
        if (IAPController.Instance.IsProductPurchased("FullVersion") && !openedAnimals.Contains(animalId))
        {
            animals.Add(new AnimalProgress(animalId, false, AnimalProgress.UnlockType.Unlocked));
        }
        
        return openedAnimals.Contains(animalId);
    }

    /// <summary>
    /// Opens for ads only an animal with a Closed entry or with no entry; an Unlocked or already
    /// ads-opened animal is left as it is. Nothing is saved here.
    /// </summary>
    public void OpenAnimalForAds(string animalId)
    {
        Debug.LogFormat(">>>>> Unlock for ads {0}", animalId);
        var index = animals.FindIndex(x => x.animalId == animalId);
        if (index >= 0 && animals[index].unlockType == AnimalProgress.UnlockType.Closed)
        {
            Debug.LogFormat(">>>>>>>> Unlock existin");
            animals[index].unlockType = AnimalProgress.UnlockType.OpenedForAds;
            animals[index].isJustOpened = false;
        }
        else if (index < 0)
        {
            Debug.LogFormat(">>>>>>>> Unlock new {0}", animalId);
            animals.Add(new AnimalProgress(animalId, false, AnimalProgress.UnlockType.OpenedForAds));
        }
    }

    /// <summary>
    /// Returns the first entry with the id, or null when the id is not among the opened animals.
    /// </summary>
    public AnimalProgress GetAnimal(string animalId)
    {
        if (openedAnimals.Contains(animalId))
        {
            foreach (var item in animals)
            {
                if (item.animalId.Equals(animalId))
                {
                    return item;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// False both for an id that isn't opened and for one whose first matching entry is not
    /// flagged.
    /// </summary>
    public bool IsProductJustOpened(string productId)
    {
        if (openedProducts.Contains(productId))
        {
            foreach (var item in products)
            {
                if (item.productId.Equals(productId))
                {
                    return item.isJustOpened;
                }
            }
        }

        return false;
    }

    public bool IsAnimalJustOpened(string animalId)
    {
        if (openedAnimals.Contains(animalId))
        {
            foreach (var item in animals)
            {
                if (item.animalId.Equals(animalId))
                {
                    return item.isJustOpened;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Clears the flag on every entry with the id, then writes through Sync even when nothing
    /// changed.
    /// </summary>
    public void RemoveJustOpenedProduct(string productId)
    {
        if (openedProducts.Contains(productId))
        {
            foreach (var item in products)
            {
                if (item.productId.Equals(productId))
                {
                    item.isJustOpened = false;
                }
            }
        }
        Sync();
    }

    public void RemoveJustOpenedAnimal(string animalId)
    {
        Debug.LogFormat(">>>> RemoveJustOpenedAnimal {0}", animalId);
        if (openedAnimals.Contains(animalId))
        {
            foreach (var item in animals)
            {
                if (item.animalId.Equals(animalId))
                {
                    item.isJustOpened = false;
                }
            }
        }
        Sync();
    }

    /// <summary>
    /// Nothing is saved here; the list reaches PlayerPrefs with the next Sync or SyncAndWrite.
    /// </summary>
    public void AddAnimalToWash(string animalId)
    {
        Debug.LogFormat(">>>>> Add animal to wash {0}", animalId);
        if (!animalsToFeed.Contains(animalId))
        {
            animalsToFeed.Add(animalId);
        }
    }

    public void ResetAnimalsToWash()
    {
        Debug.Log(">>>>> Reset animals to wash");
        animalsToFeed.Clear();
    }

    /// <summary>
    /// Calls GenerateDish on every entry with the id, and only when that animal is opened.
    /// </summary>
    public void GenerateAnimalDish(string animalId)
    {
        if (openedAnimals.Contains(animalId))
        {
            foreach (var item in animals)
            {
                if (item.animalId.Equals(animalId))
                {
                    item.GenerateDish();
                }
            }
        }
    }

    public int OpenedAnimalsCount
    {
        get { return openedAnimals.Count; }
    }

    /// <summary>
    /// Opens the animal of the open step that GameplaySettings gives for this id, marked just
    /// opened, together with its products. It then generates the animal's dish on Instance and
    /// saves at once.
    /// </summary>
    public void OpenAnimalWithPopup(string animalId)
    {
        var openStep = GameplaySettings.Instance.feedGameplaySettings.GetOpenStepForAnimal(animalId);
        OpenAnimal(openStep.animal.AnimalId);
        OpenProducts(openStep.products);
        Instance.GenerateAnimalDish(openStep.animal.AnimalId);

        SyncAndWrite();
    }

    /// <summary>
    /// Opens the next step only when GameplaySettings gives a step for a completed animal, that
    /// step's animal is not yet opened, and AllFedup is non-empty. It saves in every case and
    /// returns the opened step, or null. Example: a step whose animal is OpenedForAds counts as
    /// opened, so null is returned.
    /// </summary>
    public OpenStep ProcessCompletedAnimal()
    {
        var result = false;
        var openStep = GameplaySettings.Instance.feedGameplaySettings.GetOpenStepForCompletedAnimal();
        var fedAnimalsToProcess = GameplaySettings.Instance.feedGameplaySettings.AllFedup;
        if (openStep != null && !openedAnimals.Contains(openStep.animal.AnimalId) && fedAnimalsToProcess != null && fedAnimalsToProcess.Count > 0)
        {
            OpenAnimal(openStep.animal.AnimalId);
            OpenProducts(openStep.products);
            result = true;
            Instance.GenerateAnimalDish(openStep.animal.AnimalId);
        }

        SyncAndWrite();
        return result ? openStep : null;
    }

    /// <summary>
    /// Does nothing for an animal already opened, including one OpenedForAds. Otherwise every entry
    /// with the id is removed first, so the animal keeps one Unlocked entry, and an open_animal
    /// analytics event is logged.
    /// </summary>
    public void OpenAnimal(string animalId, bool makeJustOpened = true)
    {
        if (!openedAnimals.Contains(animalId))
        {
            animals.RemoveAll(x => x.animalId == animalId);
            animals.Add(new AnimalProgress(animalId, makeJustOpened, AnimalProgress.UnlockType.Unlocked));
            AnalyticsManager.Instance.LogEvent("main_screen", "open_animal", animalId);
        }
    }

    /// <summary>
    /// Adds an entry only for each product whose ItemId is not already among the opened products.
    /// </summary>
    public void OpenProducts(List<ItemSettings> productsSettings, bool makeJustOpened = true)
    {
        foreach (var product in productsSettings)
        {
            if (!openedProducts.Contains(product.ItemId))
            {
                products.Add(new ProductProgress(product, makeJustOpened));
            }
        }
    }

    /// <summary>
    /// Saves the current state, ad unlocks included, under "Snapshot" and writes it to disk.
    /// </summary>
    public void MakeSnapshot()
    {
        var snapshot = JsonUtility.ToJson(this);
        PlayerPrefs.SetString("Snapshot", snapshot);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// With a stored snapshot, the instance is replaced by it with ad unlocks closed; references to
    /// the old object keep the old state. FeedGameplayContext is reset whether or not a snapshot
    /// existed.
    /// </summary>
    public void ResetToLastSnapshot()
    {
        Debug.Log(">>>>> ResetToLastSnapshot");
        var jsonSnapshot = PlayerPrefs.GetString("Snapshot");
        if (!string.IsNullOrEmpty(jsonSnapshot))
        {
            var snapshot = JsonUtility.FromJson<FeedPlayerProgress>(jsonSnapshot);
            snapshot.RestoreAdsAnimals();
            _instance = snapshot;
        }
        FeedGameplayContext.Reset();
    }

    /// <summary>
    /// Turns every OpenedForAds entry back to Closed and leaves Unlocked entries as they are.
    /// </summary>
    public void RestoreAdsAnimals()
    {
        foreach (var animal in animals)
        {
            if (animal.unlockType == AnimalProgress.UnlockType.OpenedForAds)
            {
                animal.unlockType = AnimalProgress.UnlockType.Closed;
            }
        }
    }

    /// <summary>
    /// Writes the JSON and calls PlayerPrefs.Save at once.
    /// </summary>
    public void SyncAndWrite()
    {
        var json = JsonUtility.ToJson(this);
        Debug.LogFormat(">>>>> SyncAndWrite {0}", json);
        PlayerPrefs.SetString("FeedPlayerProgress", json);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Uses the same key as SyncAndWrite, but leaves the disk write to a later PlayerPrefs.Save.
    /// </summary>
    public void Sync()
    {
        var json = JsonUtility.ToJson(this);
        Debug.LogFormat(">>>>> Sync {0}", json);
        PlayerPrefs.SetString("FeedPlayerProgress", json);
    }

    /// <summary>
    /// Checks every entry, closed ones included.
    /// </summary>
    public bool HasJustOpenedAnimal()
    {
        return animals.Any(o => o.isJustOpened);
    }

    public bool IsAnimalNeedWashing(string id)
    {
        return animalsToFeed.Contains(id);
    }
}
