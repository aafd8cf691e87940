/*
 * When the title animator state exits, StageEngine.Init runs and then OnTitleScreenStateExit is
 * raised, so listeners see an initialized engine.
 */
using System;
using IxveRio.DigDig.Assets.Code.Gameplay;
using UnityEngine;

public class TitleScreenStateExit : StateMachineBehaviour
{
    public event EventHandler OnTitleScreenStateExit;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        FindObjectOfType<StageEngine>().Init();

        var handler = OnTitleScreenStateExit;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }
}
