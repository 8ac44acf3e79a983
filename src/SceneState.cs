using UnityEngine;

/// <summary>
/// One step of the tour. SceneStateMachine enters it, calls DoUpdate and DoLateUpdate each frame,
/// and on a transition polls its exit until it reports done.
/// </summary>
public abstract class SceneState : MonoBehaviour {
  [SerializeField]
  float transitionDuration = 1f;
  [SerializeField]
  float fadeInDuration = 1f;
  [SerializeField]
  float sceneDuration = 30f;
  [SerializeField]
  protected float lightChangeDuration = 30f;
  /// <summary>
  /// This state's time of day; a state without settings keeps the one before it.
  /// </summary>
  [SerializeField]
  TimeOfDaySetting[] timeOfDay = new TimeOfDaySetting[0];

  protected float sceneTimer;
  protected float transitionTimer;

  public float TransitionDuration {
    get {
      return transitionDuration;
    }
  }

  public float FadeInDuration {
    get {
      return fadeInDuration;
    }
  }

  public float SceneDuration {
    get {
      return sceneDuration;
    }
  }

  public virtual void StateAwake(SceneStateMachine context) {
  }

  public virtual void InitializeState(SceneStateMachine context) {
  }

  /// <summary>
  /// Sets the scene up before it shows; called from EnterState.
  /// </summary>
  public virtual void PrimeState(SceneStateMachine context) {
    if (timeOfDay.Length > 0) {
      context.SetTimeOfDayArray(timeOfDay);
    }
  }

  public virtual void EnterState(SceneStateMachine context) {
    sceneTimer = 0f;
    transitionTimer = 0f;
    PrimeState(context);
  }

  public virtual void ExitState(SceneStateMachine context) {
  }

  /// <summary>
  /// True when the state finished exiting at once; false makes the machine poll DoExitUpdate and
  /// DoExitLateUpdate.
  /// </summary>
  public abstract bool BeginExitState(SceneStateMachine context);

  public abstract bool DoExitUpdate(SceneStateMachine context);

  public abstract bool DoExitLateUpdate(SceneStateMachine context);

  public abstract void DoUpdate(SceneStateMachine context);

  public abstract void DoLateUpdate(SceneStateMachine context);
}
