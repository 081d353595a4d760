using UnityEngine;

namespace TALNEZO.TALNEZOAnimation
{
	/// <summary>
	/// 컨트롤러에 넣을 상태를 관찰하는 것입니다.
	/// Component로 State에 넣어야 합니다.
	/// 각 이벤트가 발생될때 Animator, AnimatorStateInfo 상태정보, layerIndex등을 받을 수 있습니다.
	/// </summary>
	public class TALNEZOBaseAnimation : StateMachineBehaviour
	{
		/// <summary>
		/// Every callback below forwards its arguments with an AnimatorState tag saying which
		/// callback fired.
		/// </summary>
		public delegate void TALNEZOAnimatorStateChanged(Animator animator, AnimatorState state, AnimatorStateInfo animatorinfo, int layerindexx);
		/// <summary>
		/// This is a plain delegate field, not an event. Assigning with = instead of += would drop
		/// every earlier subscriber.
		/// </summary>
		public TALNEZOAnimatorStateChanged TALNEZOAnimatorStateChangedEvent;

		/// <summary>
		/// 처음으로 State가 시작 할때 
		/// </summary>
		/// <param name="animator"></param>
		/// <param name="stateInfo"></param>
		/// <param name="layerIndex"></param>
		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Invoking a null delegate throws, so the call is skipped when nobody has subscribed.
			if (null != TALNEZOAnimatorStateChangedEvent)
			{
				TALNEZOAnimatorStateChangedEvent(animator, AnimatorState.OnStateEnter, stateInfo, layerIndex);
			}
		}

		/// <summary>
		/// State가 끝나갈 때
		/// </summary>
		/// <param name="animator"></param>
		/// <param name="stateInfo"></param>
		/// <param name="layerIndex"></param>
		override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (null != TALNEZOAnimatorStateChangedEvent)
			{
				TALNEZOAnimatorStateChangedEvent(animator, AnimatorState.OnStateExit, stateInfo, layerIndex);
			}
		}

		/// <summary>
		/// 상태 변경을 하고 있지 않으나 current state에 있을 때
		/// </summary>
		/// <param name="animator"></param>
		/// <param name="stateInfo"></param>
		/// <param name="layerIndex"></param>
		override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// This runs every frame while the state is active, so subscribers receive it once per
			// frame.
			if (null != TALNEZOAnimatorStateChangedEvent)
			{
				TALNEZOAnimatorStateChangedEvent(animator, AnimatorState.OnStateUpdate, stateInfo, layerIndex);
			}
		}

		/// <summary>
		/// OnAnimatorMove (used for root motions)
		/// </summary>
		/// <param name="animator"></param>
		/// <param name="stateInfo"></param>
		/// <param name="layerIndex"></param>
		override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Overriding OnStateMove makes Unity treat the state as driving root motion, even when
			// no subscriber uses it.
			if (null != TALNEZOAnimatorStateChangedEvent)
			{
				TALNEZOAnimatorStateChangedEvent(animator, AnimatorState.OnStateMove, stateInfo, layerIndex);
			}
		}

		/// <summary>
		///  OnAnimatorIK (used for inverse kinematics)
		/// </summary>
		/// <param name="animator"></param>
		/// <param name="stateInfo"></param>
		/// <param name="layerIndex"></param>
		override public void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// This fires only when IK Pass is enabled on the layer.
			if (null != TALNEZOAnimatorStateChangedEvent)
			{
				TALNEZOAnimatorStateChangedEvent(animator, AnimatorState.OnStateIK, stateInfo, layerIndex);
			}
		}
	}
}
