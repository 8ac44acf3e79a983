/*
 * Shows one text card. Entering turns the text on, puts the photo on the photo sphere through the
 * machine and fades up. After SceneDuration seconds it asks for nextState, fades out over
 * TransitionDuration, and on exit hides the text and clears the sphere.
 */
using UnityEngine;

/// <summary>
/// A text card before a scene: shows its text with its photo on the photo sphere, then goes on to
/// its next state.
/// </summary>
public class TextState : SceneState {
  [SerializeField]
  GameObject text;
  [SerializeField]
  Texture2D photo;
  [SerializeField]
  SceneState nextState;

  public override void StateAwake(SceneStateMachine context) {
    text.SetActive(false);
  }

  public override void EnterState(SceneStateMachine context) {
    base.EnterState(context);
    text.SetActive(true);
    context.SetPhotoSphereTexture(photo);
    context.FadeUpScene(FadeInDuration);
  }

  public override bool BeginExitState(SceneStateMachine context) {
    context.FadeOutScene(TransitionDuration);
    return false;
  }

  public override void ExitState(SceneStateMachine context) {
    text.SetActive(false);
    // Passing null clears the sphere, so the next state does not show this card's photo.
    context.SetPhotoSphereTexture(null);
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
    // The comparison uses >, so with the default 30 s the request comes on the first frame whose
    // summed time passes 30.
    if (sceneTimer > SceneDuration) {
      context.TransitionToTargetState(nextState);
    }
  }

  public override void DoLateUpdate(SceneStateMachine context) {
  }
}
