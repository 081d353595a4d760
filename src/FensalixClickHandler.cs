/*
 * Touch handler whose event is preset to click at construction.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FensalixClickHandler : FensalixTouchHandler
{

	public FensalixClickHandler
      () : base()
	{

		TouchEvent = FensalixTouchDef.FensalixTouchEvent.kTouchClick;
	}
}
