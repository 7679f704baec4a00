using UnityEngine;

/// <summary>
/// Синхронизация прогресса игрока
/// </summary>
public class ProgressSync : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(this);
    }

    void OnApplicationQuit()
    {
        FeedPlayerProgress.Instance.SyncAndWrite();
    }
}
