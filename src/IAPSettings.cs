/*
 * Loads the IAP list asset named IAPs from Resources on first access and finds entries in it by
 * name.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAPSettings : ScriptableObject
{
    private static IAPSettings _instance;
    
    static public IAPSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                // If no asset is found this stays null, and the next access tries to load it
                // again.
                _instance = Resources.Load<IAPSettings>("IAPs");
            }
            return _instance;
        }
    }

    [SerializeField]
    private List<IAPInfo> IAPList;
    
    public List<IAPInfo> IAPs
    {
        get { return IAPList; }
    }
        
    
    public IAPInfo GetIAPByName(string name)
    {
        // Linear search that returns the first match, so with duplicate names later entries are
        // never found; no match gives null.
        foreach (var info in IAPList)
        {
            if (info.name.Equals(name))
            {
                return info;
            }
        }

        return null;
    }

    public IAPInfo GetIAPByProductId(string id)
    {
        foreach (var info in IAPList)
        {
            if (info.name.Equals(id))
            {
                return info;
            }
        }

        return null;
    }

}
