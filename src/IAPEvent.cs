/*
 * Serializable UnityEvent carrying one string, so it can be configured in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class IAPEvent : UnityEvent<string> {}
