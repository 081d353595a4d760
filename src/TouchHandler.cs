/*
 * Defines the touch event kinds and an abstract handler that carries one of them.
 */
using UnityEngine;
public class FensalixTouchDef
{
	//触摸回调事件
	public enum FensalixTouchEvent
	{
		kTouchLongPress,
		kTouchClick,
		kTouchDoubleClick,
		/// <summary>
		/// Last member; its value, 3, equals the count of members before it.
		/// </summary>
		kTotalTouchEvent,
	};
}

/// <summary>
/// 触摸回调对象
/// </summary>
public abstract class FensalixTouchHandler
{
	//触发的回调事件
	private FensalixTouchDef.FensalixTouchEvent _touchEvent;

	protected FensalixTouchHandler()
	{

	}

	public FensalixTouchDef.FensalixTouchEvent TouchEvent
	{
		get
		{
			return _touchEvent;
		}

		set
		{
			_touchEvent = value;
		}
	}
}
