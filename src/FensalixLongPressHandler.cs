/*
 * Touch handler whose event is preset to long press at construction.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class FensalixLongPressHandler : FensalixTouchHandler
{

    public FensalixLongPressHandler
       () : base()
    {

        TouchEvent = FensalixTouchDef.FensalixTouchEvent.kTouchLongPress;
    }

}
