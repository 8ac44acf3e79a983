/*
 * Runs the beach scene. PrimeState shows the fox and all three scene environments and moves the
 * player to the spawn point. EnterState numbers the info items and subscribes CardClick, and
 * BeginExitState undoes that subscription while fading out. DoUpdate advances the scene clock, the
 * lighting and the idle fox animation.
 */
using UnityEngine;

public class BeachState : SceneState {
  [SerializeField]
  Transform spawnPoint;
  [SerializeField]
  InfoItem[] infoItems;
  [SerializeField]
  FoxAnimation foxAnimation;
  [SerializeField]
  GameObject fox;
  
  bool didToast = false;
  float waitingTimer;

  public override void StateAwake(SceneStateMachine context) {
    for (int i = 0; i < infoItems.Length; ++i) {
      infoItems[i].Deactivate();
    }
    fox.SetActive(false);
  }

  public override void PrimeState(SceneStateMachine context) {
    base.PrimeState(context);
    context.SetIsland(1);
    fox.SetActive(true);
    context.birdSceneEnviro.SetActive(true);
    context.fishingSceneEnviro.SetActive(true);
    context.infoSceneEnviro.SetActive(true);
    didToast = false;
    context.SetOcean(0);
    context.SetPlayerPosition(spawnPoint.position);
    foxAnimation.PlaySit();
    AmbientSoundManager.Instance.SetAmbientLevel("water", 0.2f);
    AmbientSoundManager.Instance.SetAmbientLevel("wind", 0.5f);
  }

  public override void EnterState(SceneStateMachine context) {
    base.EnterState(context);
    context.ShowLookDown();
    context.FadeUpScene(FadeInDuration);
    for (int i = 0; i < infoItems.Length; ++i) {
      // Ids follow array order, and CardClick receives that id, so every card except the clicked
      // one is hidden.
      infoItems[i].id = i;
      infoItems[i].OnClickCard += CardClick;
      infoItems[i].Enable();
    }
  }

  void CardClick(int idx) {
    for (int i = 0; i < infoItems.Length; ++i) {
      if (i != idx) {
        infoItems[i].Hide();
      }
    }
  }

  public override bool BeginExitState(SceneStateMachine context) {
    context.FadeOutScene (TransitionDuration);
    for (int i = 0; i < infoItems.Length; ++i) {
      // Unsubscribing here means the next EnterState adds exactly one handler per item.
      infoItems[i].OnClickCard -= CardClick;
      infoItems[i].Disable();
    }
    return false;
  }

  public override void ExitState(SceneStateMachine context) {
    foxAnimation.StopAll();
    fox.SetActive(false);
    for (int i = 0; i < infoItems.Length; ++i) {
      infoItems[i].Deactivate();
    }
    base.ExitState(context);
  }

  public override bool DoExitUpdate(SceneStateMachine context) {
    transitionTimer += Time.deltaTime;
    if (transitionTimer > TransitionDuration) {
      return true;
    }
    return false;
  }

  public override bool DoExitLateUpdate(SceneStateMachine context) {
    return false;
  }

  public override void DoUpdate(SceneStateMachine context) {
    sceneTimer += Time.deltaTime;
    // With PlayAll set the scene chains to the flower text; otherwise it toasts once, guarded by
    // didToast.
    if (sceneTimer > SceneDuration) {
      if (context.PlayAll) {
        context.TransitionToTargetState(context.flowerTextState);
      } else if (!didToast) {
        Toaster.Instance.Toast();
        didToast = true;
      }
    }
    // Lighting here uses sceneTimer alone, without transitionTimer.
    context.SetTimeOfDay(Mathf.Clamp01(sceneTimer / lightChangeDuration));
    WaitingFox();
  }

  public override void DoLateUpdate(SceneStateMachine context) {
    //nothing to do here
  }

  void WaitingFox() {
    waitingTimer -= Time.deltaTime;
    // waitingTimer starts at 0, so a lean can play on the first frame. Later leans wait a random 4
    // to 10 s and are held off while info item 0's target is gazed at.
    if (waitingTimer < 0f && infoItems[0].Target.GazeState == GazeState.None) {
      waitingTimer = 4 + Random.value * 6;
      foxAnimation.SitLeanRight();
    }
  }
}
