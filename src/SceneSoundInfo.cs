/*
 * Asset that describes a scene's sound setup: its music IDs, idle voice and sfx IDs with a pause
 * value, and an array of SceneActionSounds for named actions. The random pickers return an ID from
 * the requested array, or 0 when that array is empty. GetIdleClipId chooses between the two idle
 * arrays by chance before picking.
 */
using System.Linq;
using UnityEngine;

public class SceneSoundInfo : ScriptableObject
{
    [Header("Сцена")] [Tooltip("Сцена, содержащая игру")]
	public string sceneName;

    [Header("Музыка")] [Tooltip("ID музыки которая будет воспроизводиться на сцене")]
	public int[] MusicInScene;

    [Header("Idle")] [Tooltip("Пауза между idle звуками")]
	public float Timer;
	[Tooltip("ID voice звуков, которые будут воспроизводиться при отсутствии действий сцене")]
	public int[] voiceIdle;
    [Tooltip("ID sfx звуков, которые будут воспроизводиться при отсутствии действий сцене")]
	public int[] sfxIdle;


    [Header("Звуки")]
    public SceneActionSounds[] Actions;

    #region Get

    public int[] GetMusicIds { get { return MusicInScene; } }
    /// <summary>
    /// Returns the asset's own Object name, not the sceneName field.
    /// </summary>
    public string GetName { get { return name; } }
    public float GetTimer { get { return Timer; } }

    public int GetIdleClipId()
    {
        // Random.value lies in [0, 1], so about 70% of calls pick a voice idle and the rest an sfx
        // idle, and an empty sfxIdle always routes to voice. If voiceIdle is empty but sfxIdle is
        // not, the voice branch still wins about 70% of the time and returns 0.
        return Random.value > 0.3 || sfxIdle.Length < 1
               ? GetRandomClipId(TSoundType.VoiceIdle)
               : GetRandomClipId(TSoundType.SfxIdle);
    }

    public int[] GetIdleSfx { get { return sfxIdle; } }
    public int[] GetIdleVoice { get { return voiceIdle; } }

    public SceneActionSounds[] GetActions { get { return Actions; } }

    #endregion

    public bool HasIdleSounds()
    {
        return voiceIdle.Length > 0 || sfxIdle.Length > 0;
    }

    public int GetRandomClipId(TSoundType type)
    {
        switch (type)
        {
            case TSoundType.VoiceIdle:
                return voiceIdle.Length > 0 ? voiceIdle[UnityEngine.Random.Range(0, voiceIdle.Length)] : 0;
            case TSoundType.Music:
                return MusicInScene.Length > 0 ? MusicInScene[UnityEngine.Random.Range(0, MusicInScene.Length)] : 0;
            case TSoundType.SfxIdle:
                return sfxIdle.Length > 0 ? sfxIdle[UnityEngine.Random.Range(0, sfxIdle.Length)] : 0;
            default:
                return 0;
        }
    }

    public bool MusicExist(string musicName)
    {
        // Matches on the decimal text of each ID, so "12" finds 12 but "012" does not.
        return MusicInScene.Any(i => i.ToString() == musicName);
    }


    public bool HasActions { get { return Actions.Length > 0; } }
    public bool HasMusic { get { return MusicInScene.Length > 0; } }

    public enum TSoundType
    {
        VoiceIdle,
        Music,
        SfxIdle
    }
}
