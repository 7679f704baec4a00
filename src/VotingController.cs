/*
 * Star-rating popup. Voting lights the stars up to the chosen index, then either closes the popup
 * for a low rating or, for a high one, opens the store page behind the parental gate. Confirm also
 * passes through the gate, then either runs the send coroutine when the send panel is showing or
 * opens the store after one second. Opening the store switches the OK button to its enabled state.
 */
using System.Collections;
using Project.Dialogs;
using UnityEngine;
using UnityEngine.UI;


public class VotingController : PopupController
{

    public Sprite EnabledStarSprite;
    public Sprite DisabledStarSprite;

    public string LikeGameUrlIOS;    
    public string LikeGameUrlAndroid;

    public Text InputText;

    public RawImage[] Stars;

    public GameObject VotePanel;
    public GameObject SendPanel;

    public GameObject OkEnabled;
    public GameObject OkDisabled;

    public void EnableOk()
    {
        OkEnabled.SetActive(true);
        OkDisabled.SetActive(false);
    }

    public void Voting(int index)
    {
        // Only stars 0..index are set; stars beyond index keep whatever texture they had, and
        // index must be within Stars.
        for (int i = 0; i <= index; i++)
        {
            Stars[i].texture = EnabledStarSprite.texture;
        }

        // The index is zero-based: 0, 1 or 2 (one to three stars) closes the popup, and 3 or more
        // goes to the store.
        if (index < 3)
        {
            Close();
        } 
        else
        {
            ParentalGateManager.Show(() => OpenStore(), null);
        }
    }

    IEnumerator SwitchPanels() 
    {
        yield return new WaitForSeconds(1f);
        VotePanel.SetActive(!VotePanel.activeSelf);
        SendPanel.SetActive(!SendPanel.activeSelf);
        
    }

    public void Confirm()
    {     
        ParentalGateManager.Show(() => ProcessConfirm(), null);
    }

    void ProcessConfirm() 
    {
        if (SendPanel.activeSelf)
        {
            StartCoroutine(SendLetter());
        }
        else 
        {            
            // Invoke finds OpenStore by its name string, so renaming that method stops this call
            // without a compile error.
            Invoke("OpenStore", 1f);

        }

    }

    IEnumerator SendLetter() 
    {
        yield return null;       
    }

    private void OpenStore()
    {
        EnableOk();
        Application.OpenURL(LikeGameUrlAndroid);
    }
}
