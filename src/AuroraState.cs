/*
 * Runs the aurora scene. PrimeState resets the aurora planes, the fox and the player to the first
 * NavLocation. DoUpdate then steps a small NavState machine: the fox trots to a waypoint and the
 * player is moved after it, and a completed gaze on the fox at location 1 sends both on to
 * location 2. Meanwhile the aurora planes fade in and a set of 3D tones swell with head pitch,
 * recent yaw motion and facing direction. On exit the tones fade out over the transition time.
 */
using UnityEngine;

public class AuroraState : SceneState {
  /// <summary>
  /// Size of the ring buffer of absolute yaw deltas, one sample per DoUpdate frame, so tone gain
  /// follows the largest head turn over the last 30 frames.
  /// </summary>
  const int D_YAW_COUNT = 30;

  /// <summary>
  /// Phases stepped by UpdateFox: Waiting keeps the fox sitting, MovingToTarget drives the fox,
  /// PlayerMovingToTarget then drives the player, and Complete idles until FoxGazeComplete restarts
  /// MovingToTarget.
  /// </summary>
  public enum NavState {
    None,
    Waiting,
    MovingToTarget,
    PlayerMovingToTarget,
    Complete
  }

  [System.Serializable]
  public class NavLocation {
    public Transform[] character;
    public Transform player;
  }
  
  [SerializeField]
  Transform spawnPoint;
  [SerializeField]
  Aurora[] auroraPlanes;
  [SerializeField]
  StarRendering starRendering;
  [SerializeField]
  GameObject deco;
  [SerializeField]
  Sound3D[] tones;

  [SerializeField]
  NavLocation[] locations;
  [SerializeField]
  Transform fox;
  [SerializeField]
  GroundMovementStrategy foxMovement;
  [SerializeField]
  GazeTarget foxTarget;
  [SerializeField]
  FoxAnimation foxAnimation;

  /// <summary>
  /// Captured in StateAwake and restored in PrimeState, because FoxMovingToTarget turns the fox
  /// with LookAt every frame.
  /// </summary>
  Quaternion initialRotation;

  NavState movementState;
  /// <summary>
  /// Index into locations shared by the fox and player helpers: 0 after PrimeState, 1 once the fox
  /// delay elapses, 2 after the fox gaze completes.
  /// </summary>
  int location;
  int pathIdx;

  float[] deltaYaws = new float[D_YAW_COUNT];
  int dYawIdx;

  bool didToast = false;

  public float foxMoveDelay = 3f;
  bool foxMove = false;
  /// <summary>
  /// Time.time at PrimeState, so foxMoveDelay is measured from priming, not from EnterState.
  /// </summary>
  float primeTime;

  public override void StateAwake(SceneStateMachine context) {
    deco.SetActive(false);
    initialRotation = fox.localRotation;
    fox.gameObject.SetActive(false);
  }

  public override void InitializeState(SceneStateMachine context) {
    base.InitializeState(context);
    starRendering.gameObject.SetActive(false);
    for (int i = 0; i < auroraPlanes.Length; ++i) {
      auroraPlanes[i].gameObject.SetActive(false);
    }
  }
  
  public override void PrimeState(SceneStateMachine context) {
    base.PrimeState(context);
    for (int i = 0; i < auroraPlanes.Length; ++i) {
      auroraPlanes[i].Alpha = 0f;
    }
    primeTime = Time.time;
    foxMove = false;
    location = 0;

    fox.gameObject.SetActive(true);
    fox.localRotation = initialRotation;
    didToast = false;
    context.birdSceneEnviro.SetActive(false);
    context.fishingSceneEnviro.SetActive(false);
    context.infoSceneEnviro.SetActive(false);
    
    context.SetIsland(1);
    context.SetOcean(1);

    context.SetPlayerPosition(spawnPoint.position);

    deco.SetActive(true);
    starRendering.gameObject.SetActive(true);
    for (int i = 0; i < auroraPlanes.Length; ++i) {
      auroraPlanes[i].gameObject.SetActive(true);
    }

    AmbientSoundManager.Instance.SetAmbientLevel("water", 0);
    AmbientSoundManager.Instance.SetAmbientLevel("wind", 0.1f);
    
    SetFoxLocation();
    foxAnimation.Sit();
    
    SetPlayerLocation(context);
    
    movementState = NavState.Waiting;
  }

  public override void EnterState(SceneStateMachine context) {
    base.EnterState(context);
    context.ShowLookDown();
    context.FadeUpScene(FadeInDuration);
    // Removed again in ExitState, so repeated visits don't stack handlers.
    foxTarget.OnGazeCompleted += FoxGazeComplete;
  }

  public override bool BeginExitState(SceneStateMachine context) {

    context.FadeOutScene (TransitionDuration);
    // Returning false keeps the machine calling DoExitUpdate until TransitionDuration has passed.
    return false;
  }

  public override void ExitState(SceneStateMachine context) {
    base.ExitState(context);
    starRendering.gameObject.SetActive(false);
    for (int i = 0; i < auroraPlanes.Length; ++i) {
      auroraPlanes[i].gameObject.SetActive(false);
    }
    for (int i = 0; i < tones.Length; ++i) {
      tones[i].Stop();
    }
    deco.SetActive(false);
    foxTarget.DisableTarget();
    foxTarget.OnGazeCompleted -= FoxGazeComplete;
    foxAnimation.StopAll();
    fox.gameObject.SetActive(false);
  }

  public override bool DoExitUpdate(SceneStateMachine context) {
    for (int i = 0; i < tones.Length; ++i) {
      // Tones lose 1/TransitionDuration of full volume per second, so a tone at 1 reaches 0 just
      // as the exit timer expires.
      tones[i].Volume = Mathf.Clamp01(tones[i].Volume - Time.deltaTime * (1f / TransitionDuration));
    }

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
    if (!foxMove && (Time.time - primeTime > foxMoveDelay)) {
      foxMove = true;
      foxAnimation.SitToTrot();
      movementState = NavState.MovingToTarget;
      location = 1;
    }

    UpdateFox(context);

    // Overwrites the oldest sample, then the loop takes the maximum over all 30 slots.
    deltaYaws[dYawIdx] = Mathf.Abs(VRInput.Instance.DeltaYaw);
    dYawIdx = (dYawIdx + 1) % D_YAW_COUNT;
    float maxDeltaYaw = 0f;
    for (int i = 0; i < D_YAW_COUNT; ++i) {
      maxDeltaYaw = Mathf.Max(maxDeltaYaw, deltaYaws[i]);
    }

    if (sceneTimer > 2.5f) {
      for (int i = 0; i < auroraPlanes.Length; ++i) {
        // Plane i gains 0.025 + 0.01*i alpha per second: plane 0 needs 40 s to become opaque,
        // plane 1 about 28.6 s.
        auroraPlanes[i].Alpha = Mathf.Clamp01(auroraPlanes[i].Alpha + (0.025f + 0.01f * i) * Time.deltaTime);
      }
      float pitch = VRInput.Instance.Pitch;
      float yaw = VRInput.Instance.WorldYaw;
      float t = 0f;
      if (pitch < 30f) {
        // t is 0 at pitch 30 or above and reaches 1 at pitch -10 (40/40). It is then scaled by
        // 0.25 when the head is still and by 1 once the recent max yaw delta reaches 0.375.
        t = Mathf.Clamp01((-pitch + 30f)/40f) * Mathf.Clamp01(2f * maxDeltaYaw + 0.25f);
      }
      for (int i = 0; i < tones.Length; ++i) {
        // Tones 0 to 3 centre on yaw -60, -20, 20 and 60. Facing -20 gives tone 1 the full t and
        // tone 0 about 0.56 t. Tones more than 90 degrees away get a negative target.
        float tt = t * (1f - Mathf.Abs(Mathf.DeltaAngle(yaw, -60+40*i)) / 90f);
        // Eases volume a deltaTime fraction toward tt each frame. A volume of zero or below stops
        // the tone; otherwise Play is called every frame.
        tones[i].Volume += Mathf.Clamp01(1f * Time.deltaTime) * (tt - tones[i].Volume); 
        if (tones[i].Volume <= 0) {
          tones[i].Stop();
        } else {
          tones[i].Play(1f, false);
        }
      }
    }

    if (sceneTimer > SceneDuration) {
      if (context.PlayAll) {
        context.TransitionToTargetState(context.completeTextState);
      } else if (!didToast) {
        Toaster.Instance.Toast();
        didToast = true;
      }
    }
  }

  public override void DoLateUpdate(SceneStateMachine context) {
    // Lighting runs from 0 to 1 over lightChangeDuration of combined transition and scene time.
    context.SetTimeOfDay(Mathf.Clamp01((transitionTimer+sceneTimer) / lightChangeDuration));
    foxAnimation.MovementSpeed = foxMovement.Speed / foxMovement.MaxSpeed;
  }

  void SetFoxLocation() {
    // The raycast ground height replaces the waypoint's y only when it hits.
    Vector3 target = locations[location].character[0].position;
    RaycastHit hit;
    if (Ground.GetHeightAtPoint(target.x, target.z, out hit)) {
      target.y = hit.point.y;
    }
    foxMovement.SetPosition(target);
  }

  void SetPlayerLocation(SceneStateMachine context) {
    Vector3 target = locations[location].player.position;
    context.SetPlayerPosition(target);
  }

  void SetFoxTargetLocation (int idx) {
    Vector3 target = locations[location].character[idx].position;
    RaycastHit hit;
    if (Ground.GetHeightAtPoint(target.x, target.z, out hit)) {
      target.y = hit.point.y;
    }
    
    foxMovement.TargetPosition = target;
  }

  void SetPlayerTargetLocation (SceneStateMachine context) {
    Vector3 target = locations[location].player.position;
    context.SetPlayerTarget(target);
  }

  void PlayerMovingToTarget (SceneStateMachine context) {
    SetPlayerTargetLocation(context);
    // Arriving within 0.1 ends this leg. Only arrival at location 1 arms the fox gaze target that
    // leads on to location 2.
    if (context.playerMovement.Distance < 0.1f) {
      movementState = NavState.Complete;
      if (location == 1) {
        foxTarget.EnableTarget();
      }
    }
  }

  void FoxMovingToTarget () {
    // Retargets every frame. Within 0.1 the fox sits and control passes to moving the player.
    SetFoxTargetLocation(pathIdx);
    fox.LookAt(foxMovement.TargetPosition);
    if (foxMovement.Distance < 0.1f) {
      foxAnimation.Sit();
      movementState = NavState.PlayerMovingToTarget;
    }
  }

  void UpdateFox(SceneStateMachine context) {
    switch (movementState) {
      case NavState.None:
        //nothing to do here
        break;
      case NavState.Waiting:
        foxAnimation.Sit();
        break;
      case NavState.MovingToTarget:
        FoxMovingToTarget();
        break;
      case NavState.PlayerMovingToTarget:
        PlayerMovingToTarget(context);
        break;
      case NavState.Complete:
        //nothing to do here
        break;
    }
  }

  void FoxGazeComplete() {
    // Fired by the fox gaze target, which is enabled only after the player reaches location 1.
    movementState = NavState.MovingToTarget;
    location = 2;
  }
}
