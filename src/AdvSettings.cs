using Core;
using UnityEngine;
#if UNITY_IOS
#endif

public class AdvSettings : ScriptableObject
{
    
}
