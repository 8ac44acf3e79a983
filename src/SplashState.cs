using UnityEngine;

/// <summary>
/// The first state: readies the blackout and every scene, shows the splash, then starts the tour
/// for a first-time viewer or opens the menu for a returning one.
/// </summary>
public class SplashState : SceneState {
  [SerializeField]
  GameObject splash;

  public override void StateAwake(SceneStateMachine context) {
    splash.SetActive(false);
  }

  public override void EnterState(SceneStateMachine context) {
    base.EnterState(context);
    context.InitBlackout();
    context.CompleteInitialization();
    splash.SetActive(true);
    context.FadeUpScene(FadeInDuration);
  }

  public override bool BeginExitState(SceneStateMachine context) {
    context.FadeOutScene(TransitionDuration);
    return false;
  }

  public override void ExitState(SceneStateMachine context) {
    splash.SetActive(false);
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
    sceneTimer += Time.deltaTime;
    if (sceneTimer > SceneDuration) {
      context.TransitionToTargetState(context.PlayAll ? context.tutorialTextState : context.menuState);
    }
  }

  public override void DoLateUpdate(SceneStateMachine context) {
  }
}
