/*
 * Ends the experience as soon as it runs: the first DoUpdate asks the app to exit and sends the
 * machine to the menu state, with a plain fade-out timed by transitionTimer.
 */
using UnityEngine;

public class CompleteState : SceneState 
{
    public override void StateAwake(SceneStateMachine context)
    {}

    public override void EnterState(SceneStateMachine context)
    {
        base.EnterState(context);
    }

    private void ExitApp(SceneStateMachine context)
    {
        // Runs on every frame this state updates, so the exit request and menu transition are
        // repeated until the transition takes effect.
        context.TryExitApp(false);
        context.TransitionToTargetState(context.menuState);
    }

    public override bool BeginExitState(SceneStateMachine context)
    {
        context.FadeOutScene(TransitionDuration);
        return false;
    }

    public override void ExitState(SceneStateMachine context)
    {
        base.ExitState(context);
    }

    public override bool DoExitUpdate(SceneStateMachine context)
    {
        transitionTimer += Time.deltaTime;

        if (transitionTimer > TransitionDuration) {
            return true;
        }

        return false;
    }

    public override bool DoExitLateUpdate(SceneStateMachine context)
    {
        return false;
    }

    public override void DoUpdate(SceneStateMachine context)
    {
        ExitApp(context);
    }

    public override void DoLateUpdate(SceneStateMachine context)
    {

    }
}
