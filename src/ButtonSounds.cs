/*
 * Plays the sound named by ActionName through the shared SoundManager whenever OnClick runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonSounds : MonoBehaviour
{
    public string ActionName;

    void OnClick()
    {       
        SoundManager.Instance.PlaySound(ActionName);
    }
}
