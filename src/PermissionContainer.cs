/*
 * Pairs an Android permission with localization keys for its explanation and instruction popups.
 */
using System;
using UnityEngine;

	[Serializable]
	public class PermissionContainer
	{
		public AndroidPermission Permission;
		public string Explanation;
		public string Instruction;
	}
