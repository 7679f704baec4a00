using UnityEngine;
using Core.Gameplay;


/// <summary>
/// Обертка для геймплея
/// </summary>
[System.Serializable]
public class GameplayContainer
{
    public AnimalSettings animalInfo;

    public GameplayBase gameplay;
}

/// <summary>
/// Настройки геймплея
/// </summary>
public class GameplaySettings : MonoBehaviour
{
    private static GameplaySettings _instance;

    public static GameplaySettings Instance
    {
        get
        {
            return _instance;
        }
    }

    // Use this for initialization
    void Start ()
    {
        _instance = this;
        DontDestroyOnLoad(this);
    }

    public FeedGameplaySettings feedGameplaySettings;
}
