/*
 * Holds which animal is being fed, across scenes, in a static instance created when first needed.
 * Initialize sets the animal before feeding. CompleteFeeding starts that animal's rest timer,
 * queues it for washing, keeps the progress step it unlocks and sets it idle. Reset removes the
 * timer and returns to an empty context.
 */
using System.Collections.Generic;
using Core.Services;
using Core.Gameplay;
using UnityEngine;

public class FeedGameplayContext : GameContext
{
    private static FeedGameplayContext _instance;

    private string _animalId;
    private OpenStep _newStep;

	private float _timeStart = 0;

    public AnimalSettings Animal
    {
        get
        { 
            return GameplaySettings.Instance.feedGameplaySettings.GetAnimal(_animalId);
        }
    }

    public List<AnimalSettings> FedAnimals
    {
        get
        {
            return GameplaySettings.Instance.feedGameplaySettings.AnimalsToWash;
        }
    }

    public static FeedGameplayContext Instance
    {
        get
        {
            // Created on first access with an empty animal id, so reading it before Initialize
            // gives an empty context rather than null.
            if (_instance == null)
            {
                _instance = new FeedGameplayContext();
            }
            return _instance;
        }
    }

	public string AnimalId
    {
        get
        {
            return _animalId;
        }
    }

    public FeedGameplayContext()
    {
        _newStep = null;
        _animalId = string.Empty;
    }

    public FeedGameplayContext(string animalId)
    {
        _newStep = null;
        _animalId = animalId;
    }

    public static void Initialize(string animalId)
    {
        _instance = new FeedGameplayContext(animalId);
    }

    public static void Reset()
    {
        if (_instance != null)
        {
            // Resetting cancels the rest timer running for the current animal.
            Timer.RemoveTimer(_instance.AnimalId);
            _instance = new FeedGameplayContext();
        }
    }

    public void CompleteFeeding(int sec)
    {
        Timer.AddTimerFromNow(_animalId, sec);

        FeedPlayerProgress.Instance.AddAnimalToWash(_animalId);
        // The step returned by progress is kept so NewLevel can report what was unlocked; it is
        // null until a feeding is completed.
        _newStep = FeedPlayerProgress.Instance.ProcessCompletedAnimal();

        AnimalProgress animal = FeedPlayerProgress.Instance.GetAnimal(_animalId);

        animal.ActivateIdle();
    }

    public bool AreAllAnimalsFedUp()
    {
        var allFedup = GameplaySettings.Instance.feedGameplaySettings.AllFedup;

        // A null list counts as not all fed up.
        return allFedup != null && allFedup.Count > 0;
    }

    public OpenStep NewLevel
    {
        get
        {
            return _newStep;
        }
    }
}
