/*
 * Puts the store's localized price of the assigned product into a Text component at Start, leaving
 * the text unchanged if any step throws.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LocalizedPrice : MonoBehaviour
{
    public IAPInfo Info;

    public void Start()
    {
        try
        {
            Text t = GetComponent<Text>();
            t.text = IAPController.Instance.GetLocalizedPrice(Info.name);
        }
        catch (Exception)
        {
            
        }
    }
}
