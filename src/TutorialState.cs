/*
 * Runs the gaze lesson as a SceneState. Entering shows and enables a single GazeTarget and fades
 * up. Once that target reads Completed, the machine is asked for the bird card. Exiting disables
 * the target before the fade-out, and ExitState hides its object.
 */
using UnityEngine;

/// <summary>
/// Teaches the gaze: one target to look at, and once it completes the tour goes on to the bird
/// scene's card.
/// </summary>
public class TutorialState : SceneState {
  [SerializeField]
  GazeTarget target;

  public override void StateAwake(SceneStateMachine context) {
    // The target is hidden at awake, so it shows only while this state is current.
    target.gameObject.SetActive(false);
  }

  public override void EnterState(SceneStateMachine context) {
    base.EnterState(context);
    target.gameObject.SetActive(true);
    target.EnableTarget();
    context.FadeUpScene(FadeInDuration);
  }

  public override bool BeginExitState(SceneStateMachine context) {
    target.DisableTarget();
    context.FadeOutScene(TransitionDuration);
    return false;
  }

  public override void ExitState(SceneStateMachine context) {
    target.gameObject.SetActive(false);
    base.ExitState(context);
  }

  public override bool DoExitUpdate(SceneStateMachine context) {
    transitionTimer += Time.deltaTime;
    return transitionTimer > TransitionDuration;
  }

  public override bool DoExitLateUpdate(SceneStateMachine context) {
    return false;
  }

  public override void DoUpdate(SceneStateMachine context) {
    if (target.GazeState == GazeState.Completed) {
      context.TransitionToTargetState(context.birdTextState);
    }
  }

  public override void DoLateUpdate(SceneStateMachine context) {
  }
}
