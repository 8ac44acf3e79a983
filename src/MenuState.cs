/*
 * Runs the returning viewer's menu as one SceneState. Entering it moves the player to the start
 * point (through PrimeState), shows the menu, enables every scene choice's gaze target and the
 * look-down menu, then fades up. Each frame it polls the choices. It asks the machine for the text
 * card that sits at the same index as a completed choice; for the play-all choice it sets PlayAll
 * and asks for the bird card. Exiting disables the targets, fades out, and reports done only once
 * the transition time has passed.
 */
using UnityEngine;

/// <summary>
/// The menu for returning viewers: gazing a scene's choice plays that scene behind its text card;
/// the play-all choice runs the whole tour from the bird scene on.
/// </summary>
public class MenuState : SceneState {
  [SerializeField]
  GameObject menu;
  /// <summary>
  /// In the tour's order: bird, fishing, beach, flower, aurora.
  /// </summary>
  [SerializeField]
  GazeTarget[] sceneChoices;
  [SerializeField]
  GazeTarget playAllChoice;

  TextState[] sceneTexts;

  public override void StateAwake(SceneStateMachine context) {
    menu.SetActive(false);
    // A choice at sceneChoices[i] leads to sceneTexts[i]. These five cards must keep the same
    // order as the choices, and no more than five choices may exist, or DoUpdate indexes past this
    // array.
    sceneTexts = new TextState[] {
      context.birdTextState, context.fishingTextState, context.beachTextState, context.flowerTextState, context.auroraTextState
    };
  }

  /// <summary>
  /// PrimeState runs from base.EnterState, so the base call sets this state's time of day first and
  /// then the player is placed.
  /// </summary>
  public override void PrimeState(SceneStateMachine context) {
    base.PrimeState(context);
    context.SetPlayerPosition(context.playerStartPoint.position);
  }

  public override void EnterState(SceneStateMachine context) {
    base.EnterState(context);
    menu.SetActive(true);
    for (int i = 0; i < sceneChoices.Length; ++i) {
      sceneChoices[i].EnableTarget();
    }
    playAllChoice.EnableTarget();
    context.ShowLookDown();
    context.FadeUpScene(FadeInDuration);
  }

  public override bool BeginExitState(SceneStateMachine context) {
    for (int i = 0; i < sceneChoices.Length; ++i) {
      sceneChoices[i].DisableTarget();
    }
    playAllChoice.DisableTarget();
    context.FadeOutScene(TransitionDuration);
    return false;
  }

  public override void ExitState(SceneStateMachine context) {
    menu.SetActive(false);
    base.ExitState(context);
  }

  /// <summary>
  /// transitionTimer was zeroed in EnterState. With the default 1 s and 0.25 s frames, exit ends on
  /// the fifth call (1.25 &gt; 1), not the fourth (1.0 is not greater).
  /// </summary>
  public override bool DoExitUpdate(SceneStateMachine context) {
    transitionTimer += Time.deltaTime;
    return transitionTimer > TransitionDuration;
  }

  public override bool DoExitLateUpdate(SceneStateMachine context) {
    return false;
  }

  /// <summary>
  /// Order matters only when several targets read Completed in the same frame: each asks for its
  /// own card, and play-all asks last.
  /// </summary>
  public override void DoUpdate(SceneStateMachine context) {
    for (int i = 0; i < sceneChoices.Length; ++i) {
      if (sceneChoices[i].GazeState == GazeState.Completed) {
        context.TransitionToTargetState(sceneTexts[i]);
      }
    }
    if (playAllChoice.GazeState == GazeState.Completed) {
      // PlayAll is set before the transition, so states that read it, such as SplashState choosing
      // between tutorial and menu, see a whole-tour run.
      context.PlayAll = true;
      context.TransitionToTargetState(context.birdTextState);
    }
  }

  public override void DoLateUpdate(SceneStateMachine context) {
  }
}
