/*
 * Button with an empty OnClick, so a click only logs the inherited analytics event.
 */
using UnityEngine;

public class SimpleButtonController : ButtonBase
{
    public override void OnClick()
	{
	}

	
}
