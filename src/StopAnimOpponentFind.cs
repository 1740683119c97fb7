/*
 * When an animator state starts, tells the opponent find screen to set the other player's sprite.
 */
using UnityEngine;

public class StopAnimOpponentFind : StateMachineBehaviour {

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        opponentFindScreen.Instance.setOtherPlayerSprite();
    }
}
