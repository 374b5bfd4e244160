/*
 * On each entry into this animator state, sets the poseBlend float to 0, 0.5 or 1, picked at
 * random.
 */
using System;
using UnityEngine;

public class AnimatorRandomBlend : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        float blend = UnityEngine.Random.Range(0,3) *0.5f;
        
        animator.SetFloat("poseBlend", blend);
    }
    
}
