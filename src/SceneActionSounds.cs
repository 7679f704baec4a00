/*
 * Serializable sound setup for one named action: the VoiceIds, SfxVoice and Sfx ID arrays plus the
 * IsVoiceSequence flag. The getter properties expose these fields, turning an empty SfxVoice or
 * Sfx array into null. GetRandomActionId picks a uniformly random ID from the array for the chosen
 * type and returns 0 when that array is empty.
 */
using UnityEngine;

[System.Serializable]
public class SceneActionSounds
{
	public string ActionName;
    public int[] VoiceIds;
    public bool IsVoiceSequence;
    public int[] SfxVoice;
    public int[] Sfx;

    public SceneActionSounds() { }

    public string GetActionName { get { return ActionName; } }
    public int[] getVoiceIds { get { return VoiceIds; } }
    /// <summary>
    /// An empty SfxVoice becomes null here, while getVoiceIds returns VoiceIds unchanged even when
    /// it is empty.
    /// </summary>
    public int[] getSfxVoice { get { return SfxVoice.Length < 1 ? null : SfxVoice; } }
    public int[] getSfx { get { return Sfx.Length < 1 ? null : Sfx; } }
    public bool getIsVoiceSequence { get { return IsVoiceSequence; } }



    public int GetRandomActionId(TActionSoundType type)
    {
        switch (type)
        {
            case TActionSoundType.Voice:
                // Int Range excludes its max, so a 3-item array yields index 0, 1 or 2; 0 is also
                // the result for an empty array.
                return VoiceIds.Length > 0 ? VoiceIds[UnityEngine.Random.Range(0, VoiceIds.Length)] : 0;
            case TActionSoundType.SfxVoice:
                return SfxVoice.Length > 0 ? SfxVoice[UnityEngine.Random.Range(0, SfxVoice.Length)] : 0;
            case TActionSoundType.Sfx:
                return Sfx.Length > 0 ? Sfx[UnityEngine.Random.Range(0, Sfx.Length)] : 0;
            default:
                return 0;
        }

    }

    public enum TActionSoundType
    {
        Voice,
        SfxVoice,
        Sfx
    }
}
