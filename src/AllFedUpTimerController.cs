/*
 * Chooses which animal's feeding timer to show when the scene starts and hands its id to the
 * serialized TimerController. The id is chosen from the animal list in GameplaySettings by reading
 * each animal's remaining time from the static Timer, and this object registers itself as the
 * listener. OnTimerFinished does nothing.
 */
using Core.Gameplay;
using UnityEngine;
using UnityEngine.Purchasing;

public class AllFedUpTimerController : MonoBehaviour,ITimerListener
{
    [SerializeField] private TimerController _time;

    private string _smallestTimerId;

    private void Start()
    {
        // The first animal is the starting choice, so its id is still activated when no timer has
        // time left; an empty animal list throws here.
        _smallestTimerId = GameplaySettings.Instance.feedGameplaySettings.animals[0].AnimalId;

        foreach (AnimalSettings animal in GameplaySettings.Instance.feedGameplaySettings.animals)
        {
            if(Timer.TimeRemains(animal.AnimalId).TotalSeconds>0)
            {
                // A running timer replaces a finished one, and on equal remaining time the later
                // animal wins; for example, 30s, 10s, 10s selects the third animal.
                if(Timer.TimeRemains(_smallestTimerId).TotalSeconds <= 0 || Timer.TimeRemains(animal.AnimalId).TotalSeconds<= Timer.TimeRemains(_smallestTimerId).TotalSeconds)
                {
                    _smallestTimerId = animal.AnimalId;
                }
            }
        }
        _time.Activate(_smallestTimerId, this);
    }

    public void OnTimerFinished()
    {
    }
}
