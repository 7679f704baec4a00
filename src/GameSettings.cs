/*
 * Declares a ScriptableObject type that has no members.
 */
using UnityEngine;

public class GameSettings : ScriptableObject
{
    
}
