using UnityEngine;

/// <summary>
/// Which StateMachineBehaviour callback BaseAnimatorStateHandler relays.
/// </summary>
public enum AnimatorState
{
    OnStateEnter,
    OnStateExit,
    OnStateUpdate,
    OnStateMove,
    OnStateIK,
}

public delegate void AnimatorStateChange(AnimatorState state, Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
