/*
 * Owns the scene states and shared scene objects and switches between states. Start reads a stored
 * first-run flag, wires the home and skip gaze targets, calls StateAwake on every state and enters
 * the splash state. TransitionToTargetState asks the current state to begin exiting. If it can't
 * leave at once, Update and LateUpdate poll its exit hooks each frame until one returns true; then
 * ExitState, the switch and EnterState run. States call back into the public helpers for island,
 * ocean, lighting, player position and fades.
 */
using UnityEngine;

public sealed class SceneStateMachine : MonoBehaviour {
  /// <summary>
  /// PlayerPrefs.GetInt returns 0 for a missing key, and Start writes 1 after reading it, so only
  /// the first launch sees 0.
  /// </summary>
  const string IS_FIRST_RUN_KEY = "isFirstRun";

  [SerializeField]
  public GameObject lowOcean;
  [SerializeField]
  public GameObject mediumOcean;
  [SerializeField]
  public GameObject highOcean;

  [SerializeField]
  public TimeOfDay timeOfDay;

  [SerializeField]
  public SplashState splashState;

  [SerializeField]
  public TutorialState tutorialState;
  [SerializeField]
  public TextState tutorialTextState;

  [SerializeField]
  public TextState birdTextState;
  [SerializeField]
  public BirdState birdState;

  [SerializeField]
  public TextState auroraTextState;
  [SerializeField]
  public AuroraState auroraState;

  [SerializeField]
  public TextState beachTextState;
  [SerializeField]
  public BeachState beachState;

  [SerializeField]
  public TextState fishingTextState;
  [SerializeField]
  public FishingState fishingState;

  [SerializeField]
  public MenuState menuState;

  [SerializeField]
  public TextState flowerTextState;
  [SerializeField]
  public FlowerState flowerState;

  [SerializeField]
  public CompleteState completeState;
  [SerializeField]
  public TextState completeTextState;

  [SerializeField]
  public Transform playerStartPoint;
  [SerializeField]
  public Transform player;

  /// <summary>
  /// While exitingState is true, targetState holds the pending destination and currentState keeps
  /// running its exit hooks.
  /// </summary>
  SceneState currentState;
  SceneState targetState;
  bool exitingState;

  [SerializeField]
  public GroundMovementStrategy playerMovement;
  [SerializeField]
  Blackout blackout;
  [SerializeField]
  PhotoSphereController photoSphere;
  [SerializeField]
  GazeTarget homeTarget;
  [SerializeField]
  GazeTarget skipTarget;
  [SerializeField]
  LookDownMenu lookDown;

  [SerializeField]
  public GameObject birdSceneEnviro;
  [SerializeField]
  public GameObject fishingSceneEnviro;
  [SerializeField]
  public GameObject infoSceneEnviro;
  [SerializeField]
  public GameObject highIsland;
  [SerializeField]
  public GameObject lowIsland;

  [SerializeField]
  GameObject lookDownHome;
  [SerializeField]
  GameObject lookDownSkip;
  bool hasRunBefore;
  /// <summary>
  /// When true, finished scenes chain to the next text state; when false they toast instead.
  /// </summary>
  bool playAll = true;

  void MenuHome() {
    // On a first run, skip goes through TryExitApp, which marks the app as run and clears PlayAll
    // before heading to the menu.
    if (!hasRunBefore) {
      TryExitApp(false);
    } else {
      TransitionToTargetState(menuState);
    }
    lookDown.HideMenu();
  }

  public void ShowLookDown() {
    Toaster.Instance.ClearToast();
    lookDown.ShowMenu();
    // Only one of skip or home is shown and gaze-enabled: skip on a first run, home afterwards.
    if (hasRunBefore) {
      lookDownSkip.SetActive(false);
      lookDownHome.SetActive(true);
      skipTarget.DisableTarget();
      homeTarget.EnableTarget();
    } else {
      lookDownSkip.SetActive(true);
      lookDownHome.SetActive(false);
      skipTarget.EnableTarget();
      homeTarget.DisableTarget();
    }
  }

  void CardboardBack() {
    TryExitApp(true);
  }

  void CardboardTilt() {
    TryExitApp(false);
  }

  public void TryExitApp(bool exitVR) {
    GvrViewer.Instance.FinishActivityAndReturn(exitVR);
    // Whatever exitVR is, the machine then heads to the menu and leaves first-run mode, so the
    // next ShowLookDown shows home.
    TransitionToTargetState(menuState);

    hasRunBefore = true;
    playAll = false;
  }

  public void HideLookDown() {
    lookDown.HideMenu();
    homeTarget.DisableTarget();
    skipTarget.DisableTarget();
  }

  public bool PlayAll {
    get {
      return playAll;
    }
    set {
      playAll = value;
    }
  }

  public void SetIsland(int level) {
    // Level 1 shows the high island; any other value shows the low one.
    if (level == 1) {
      highIsland.SetActive(true);
      lowIsland.SetActive(false);
    } else {
      highIsland.SetActive(false);
      lowIsland.SetActive(true);
    }
    
  }

  public void SetOcean(int level) {
    // 2 selects high, 1 medium and anything else low; BeachState's 0 gives low and AuroraState's 1
    // gives medium.
    if (level == 2) {
      lowOcean.SetActive(false);
      mediumOcean.SetActive(false);
      highOcean.SetActive(true);
    } else if (level == 1) {
      lowOcean.SetActive(false);
      mediumOcean.SetActive(true);
      highOcean.SetActive(false);
    } else {
      lowOcean.SetActive(true);
      mediumOcean.SetActive(false);
      highOcean.SetActive(false);
    }
  }

  public void SetTimeOfDayArray(TimeOfDaySetting[] times) {
    timeOfDay.times = times;
  }

  public void SetTimeOfDay(float t) {
    timeOfDay.SetTime(t);
  }

  public void SetPlayerTarget(Vector3 pos) {
    playerMovement.TargetPosition = pos;
  }

  public void SetPlayerPosition(Vector3 pos) {
    playerMovement.SetPosition(pos);
  }

  public void SetPhotoSphereTexture(Texture2D photo) {
    photoSphere.AssignTexture(photo);
  }

  public void FadeUpScene(float fadeTime = 0.5f) {
    // Starts a fade only when not already clear or heading to clear.
    if (blackout.TargetAlpha > 0f) {
      blackout.FadeFromBlack(fadeTime);
    }
  }

  public void FadeOutScene(float fadeTime = 0.5f) {
    if (blackout.TargetAlpha < 1f) {
      blackout.FadeToBlack(fadeTime);
    }
  }

  public float BlackoutAlpha {
    get {
      return blackout.Alpha;
    }
  }

  void Start () {
    // On a first run only the skip target is enabled here; on later runs only home.
    if (PlayerPrefs.GetInt(IS_FIRST_RUN_KEY) > 0) {
      hasRunBefore = true;
      playAll = false;
      lookDownSkip.SetActive(false);
      lookDownHome.SetActive(true);
      homeTarget.EnableTarget();
    } else {
      hasRunBefore = false;
      playAll = true;
      lookDownSkip.SetActive(true);
      lookDownHome.SetActive(false);
      skipTarget.EnableTarget();
    }
    
    homeTarget.OnGazeCompleted += MenuHome;
    skipTarget.OnGazeCompleted += MenuHome;
    PlayerPrefs.SetInt(IS_FIRST_RUN_KEY, 1);
    PlayerPrefs.Save();
    // Stops the device screen from sleeping while the app runs.
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
    // Every state gets StateAwake before the splash state is entered.
    StateAwake();
    Initialize();
  }

  void StateAwake() {
    splashState.StateAwake(this);
    menuState.StateAwake(this);
    birdState.StateAwake(this);
    birdTextState.StateAwake(this);
    flowerState.StateAwake(this);
    fishingState.StateAwake(this);
    beachState.StateAwake(this);
    auroraState.StateAwake(this);
    flowerTextState.StateAwake(this);
    fishingTextState.StateAwake(this);
    beachTextState.StateAwake(this);
    auroraTextState.StateAwake(this);
    completeState.StateAwake(this);
    completeTextState.StateAwake(this);
    tutorialTextState.StateAwake(this);
    tutorialState.StateAwake(this);
  }

  void Initialize() {
    if (splashState != null) {
      TransitionToTargetState(splashState);
    }
  }

  public void CompleteInitialization() {
    // Calls InitializeState on a subset only; completeState and most text states aren't
    // initialized here.
    splashState.InitializeState(this);
    menuState.InitializeState(this);
    birdState.InitializeState(this);
    auroraState.InitializeState(this);
    flowerState.InitializeState(this);
    fishingState.InitializeState(this);
    beachState.InitializeState(this);
    tutorialTextState.InitializeState(this);
    tutorialState.InitializeState(this);
  }

  public void InitBlackout() {
    blackout.SetAlpha(1f);
    blackout.SetColor(Color.black);
  }

  public void TransitionToTargetState(SceneState target) {
    // A request is dropped, not queued, while an exit is in progress or when target is null.
    if (!exitingState && target != null) {
      targetState = target;
      if (currentState != null) {
        // True lets the state leave at once. False sets exitingState and leaves it running its
        // exit hooks, as AuroraState and BeachState do after starting a fade.
        if (currentState.BeginExitState(this)) {
          currentState.ExitState(this);
          currentState = targetState;
          currentState.EnterState(this);
          exitingState = false;
        } else {
          exitingState = true;
        }
      } else {
        // With no current state, as at startup, the target is entered directly.
        currentState = targetState;
        currentState.EnterState(this);
        exitingState = false;
      }
    }
  }

  void Update() {
    // Back and tilt are checked before the state update, and both route through TryExitApp.
    if (GvrViewer.Instance.BackButtonPressed) {
      CardboardBack();
    }
    if (GvrViewer.Instance.Tilted) {
      CardboardTilt();
    }
    if (currentState != null) {
      if (exitingState) {
        // An exit can finish here or in LateUpdate, whichever hook returns true first. Finishing
        // here means the new state's DoLateUpdate runs later this same frame.
        if (currentState.DoExitUpdate(this)) {
          currentState.ExitState(this);
          currentState = targetState;
          currentState.EnterState(this);
          exitingState = false;
        }
      } else {
        currentState.DoUpdate(this);
      }
    }
  }

  void LateUpdate() {
    if (currentState != null) {
      if (exitingState) {
        if (currentState.DoExitLateUpdate(this)) {
          currentState.ExitState(this);
          currentState = targetState;
          currentState.EnterState(this);
          exitingState = false;
        }
      } else {
        currentState.DoLateUpdate(this);
      }
    }
  }
}
