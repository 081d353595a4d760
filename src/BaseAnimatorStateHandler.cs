/*
 * Forwards each StateMachineBehaviour callback of an animator state to one
 * AnimatorStateChangeEvent delegate, tagged with the AnimatorState value naming which callback
 * fired. Listeners attach to this delegate on the behaviour instance, and with none attached every
 * callback does nothing.
 */
using UnityEngine;
public class BaseAnimatorStateHandler : StateMachineBehaviour
{    
	/// <summary>
	/// A public delegate field rather than an event, so assigning with = replaces any listeners
	/// already attached; use += to add one.
	/// </summary>
	public AnimatorStateChange AnimatorStateChangeEvent;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (AnimatorStateChangeEvent != null) {
			AnimatorStateChangeEvent(AnimatorState.OnStateEnter, animator, stateInfo, layerIndex);
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (AnimatorStateChangeEvent != null) {
			AnimatorStateChangeEvent(AnimatorState.OnStateExit, animator, stateInfo, layerIndex);
		}
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (AnimatorStateChangeEvent != null) {
			AnimatorStateChangeEvent(AnimatorState.OnStateUpdate, animator, stateInfo, layerIndex);
		}
	}

	public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (AnimatorStateChangeEvent != null) {
			AnimatorStateChangeEvent(AnimatorState.OnStateMove, animator, stateInfo, layerIndex);
		}
	}

	/// <summary>
	/// Unity calls this only for layers that have IK Pass enabled.
	/// </summary>
	public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (AnimatorStateChangeEvent != null) {
			AnimatorStateChangeEvent(AnimatorState.OnStateIK, animator, stateInfo, layerIndex);
		}
	}
}
