/*
 * When the state exits, clears the "selectRoomsRev" trigger and disables the Animator, which
 * freezes it there.
 */
using UnityEngine;

public class selectRoomsRevHandler : StateMachineBehaviour {
    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.ResetTrigger("selectRoomsRev");
        animator.enabled = false;
    }

}
