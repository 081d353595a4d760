using UnityEngine;

namespace TALNEZO.TALNEZOAnimation
{   
    /// <summary>
    /// Subscribes to every TALNEZOBaseAnimation placed on the Animator's states, so one handler
    /// sees all state events.
    /// </summary>
    public class TALNEZOAnimatorController : MonoBehaviour
    {
        TALNEZOBaseAnimation[] talnezoAnimations;  
        Animator animator;
        void Awake()
        {
            animator = GetComponent<Animator>();
            // This requires an Animator on the same GameObject. The behaviours are collected once
            // in Awake, so ones added later are not subscribed.
            talnezoAnimations = animator.GetBehaviours<TALNEZOBaseAnimation>();
            foreach (TALNEZOBaseAnimation g in talnezoAnimations)
            {
                g.TALNEZOAnimatorStateChangedEvent += AnimatorStateChanged;
            }
        }

        public void AnimatorStateChanged(Animator animator, AnimatorState state, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
