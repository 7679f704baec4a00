/*
 * Component that requires a RectTransform, allows one per object, and does nothing in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform)), DisallowMultipleComponent]
public sealed class IPhoneXFixer : MonoBehaviour
{
	private const float SideShift = 0.94f;

	private void Awake()
	{
	}
}
