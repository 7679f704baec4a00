using Core;
using Core.Meta;
using UnityEngine;
#if UNITY_IOS
#endif

public class AdvSettings : ScriptableObject
{
    
}
