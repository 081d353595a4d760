/*
 * Touch handler whose event is preset to double click at construction.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class FensalixDoubleClickHandler : FensalixTouchHandler
{

    public FensalixDoubleClickHandler
       () : base()
    {

        TouchEvent = FensalixTouchDef.FensalixTouchEvent.kTouchDoubleClick;
    }
}
