/*
 * Clears the "Lock_Idle" trigger when the state exits, so a still-pending trigger cannot fire
 * another transition.
 */
using UnityEngine;

public class SelectRoomLockTap : StateMachineBehaviour {

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.ResetTrigger("Lock_Idle");
    }
}
