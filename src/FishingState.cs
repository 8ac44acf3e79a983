/*
 * Runs the fishing scene. A single sceneTimer schedules the fish's curiosity, its pull on the line
 * and a whale breach. The player's gaze on the fishing target calls PullLine, which jerks the rod
 * and, depending on the fish's stage, hooks it or scares it off. Each frame DoUpdate springs the
 * rod angle and bend, moves the bobber and fish, and fires breach and splash effects once each at
 * set points of the whale clip; the breach ends any catch.
 */
using UnityEngine;

public class FishingState : SceneState 
{
    [SerializeField]
    private Transform spawnPoint;

    [SerializeField]
    private Transform rodBase;
    [SerializeField]
    private Transform bobble;
    [SerializeField]
    private Iceberg bobbleBerg;
    [SerializeField]
    private GazeTarget fishingTarget;
    [SerializeField]
    private Animation whaleAnimation;
    [SerializeField]
    private Animation whaleSplash;
    [SerializeField]
    private FishAnimation[] fish;
    [SerializeField]
    private GameObject[] birds;
    [SerializeField]
    private Sound3D whaleBreach;
    [SerializeField]
    private Sound3D whaleCrash;

    /// <summary>
    /// Seconds of sceneTimer after which fish 0 becomes curious, the whale starts, and the fish
    /// starts pulling, respectively.
    /// </summary>
    public float fishCuriousTime;
    public float whaleTime;
    public float fishPullTime;
    
    private bool fishIsCurious = false;
    private bool fishPulling = false;
    /// <summary>
    /// Once set, blocks the pull from starting; cleared again when the fish turns curious.
    /// </summary>
    private bool fishScared = false;

    private float rodTarget;
    private float rodSpeed;
    /// <summary>
    /// rodTargetAngle is snapped to -30 by PullLine and eased back to 0; rodAngle springs after it
    /// and tilts the rod base about its local x axis.
    /// </summary>
    private float rodAngle;
    private float rodTargetAngle;
    private float rodAngleSpeed;
    /// <summary>
    /// Extra bobber depth while hooked, kept in [-2, 0]; each gaze pull adds 0.1 and each second
    /// hooked subtracts 1.
    /// </summary>
    private float fishDistance;

    private AnimationState breachState;
    private AnimationState splashState;

    private bool didSplash;
    private bool whaleTriggered;
    private bool didBreach;

    private bool fishCaught = false;

    [SerializeField]
    private BoatBird[] boatBirds;
    [SerializeField]
    private Buoy[] buoys;

    [SerializeField]
    private FishingRod rod;

    private bool didToast = false;

    public override void InitializeState(SceneStateMachine context)
    {
        base.InitializeState(context);

        for (int i = 0; i < birds.Length; i++)
        {
            birds[i].SetActive(false);
        }

        whaleAnimation.gameObject.SetActive(false);
        whaleSplash.gameObject.SetActive(false);

        // Clip states cached once so StartWhale and DoUpdate can set speed and read normalizedTime
        // directly.
        breachState = whaleAnimation["breach"];
        splashState = whaleSplash["splash"];

        for (int i = 0; i < fish.Length; i++)
        {
            fish[i].Hide();
        }

        for (int i = 0; i < buoys.Length; i++)
        {
            buoys[i].Deactivate();
        }

        for (int i = 0; i < boatBirds.Length; i++)
        {
            boatBirds[i].Deactivate();
        }

        fishingTarget.DisableTarget();
    }

    public override void PrimeState(SceneStateMachine context)
    {
        base.PrimeState(context);
        context.SetIsland(0);
        
        for (int i = 0; i < birds.Length; i++)
        {
            birds[i].SetActive(true);
        }

        context.birdSceneEnviro.SetActive( true );
        context.fishingSceneEnviro.SetActive( true );
        context.infoSceneEnviro.SetActive( false );
        context.SetPlayerPosition( spawnPoint.position );

        didSplash = false;
        didBreach = false;
        whaleTriggered = false;
        fishCaught = false;
        fishPulling = false;
        fishScared = false;

        // Restores the rod to its resting bend and blend so a replayed scene starts from the same
        // pose.
        rod.rodBend = 2f;
        rod.blendFactor = 0.2f;
        rodTargetAngle = 0;
        bobbleBerg.offset = 0;
        fishDistance = 0;

        AmbientSoundManager.Instance.SetAmbientLevel("water", 1);
        AmbientSoundManager.Instance.SetAmbientLevel("wind", 0.2f);

        // Only fish 0 takes part in the catch; its speed is reset because a scare raises it to 2.
        fish[0].movementSpeed = 1f;
        for (int i = 0; i < fish.Length; i++)
        {
            fish[i].Show();
            fish[i].Swim();
            fish[i].ResetToInitialPosition();
        }

        for (int i = 0; i < buoys.Length; i++)
        {
            buoys[i].Activate();
        }

        for (int i = 0; i < boatBirds.Length; i++)
        {
            boatBirds[i].Activate();
        }

        fishIsCurious = false;
        didToast = false;

        whaleAnimation.gameObject.SetActive(false);
        context.SetOcean(2);
    }

    /// <summary>
    /// Restarts the breach clip from its beginning at 0.65 speed and rewinds the splash clip so
    /// DoUpdate's time windows fire again.
    /// </summary>
    private void StartWhale() {
        whaleAnimation.gameObject.SetActive(true);
        breachState.speed = 0.65f;
        breachState.normalizedTime = 0;
        splashState.enabled = false;
        splashState.speed = 0.55f;
        splashState.normalizedTime = 0;
        whaleAnimation.Play("breach");
    }

    public override void EnterState(SceneStateMachine context)
    {
        base.EnterState(context);
        
        context.ShowLookDown();

        // Removed again in BeginExitState so repeated entries do not call PullLine several times
        // per gaze.
        fishingTarget.OnGazeCompleted += PullLine;
        fishingTarget.EnableTarget();
        for (int i = 0; i < fish.Length; i++)
        {
            fish[i].move = true;
        }
        
        context.FadeUpScene(FadeInDuration);
    }

    public override bool BeginExitState(SceneStateMachine context)
    {
        fishingTarget.OnGazeCompleted -= PullLine;
        fishingTarget.DisableTarget();
        context.FadeOutScene(TransitionDuration);
        return false;
    }

    public override void ExitState(SceneStateMachine context)
    {
        whaleAnimation.Stop();
        whaleSplash.Stop();

        breachState.normalizedTime = 0;
        splashState.normalizedTime = 0;
        bobbleBerg.offset = 0;

        whaleAnimation.gameObject.SetActive(false);
        whaleSplash.gameObject.SetActive(false);

        for (int i = 0; i < birds.Length; i++)
        {
            birds[i].SetActive(false);
        }

        for (int i = 0; i < fish.Length; i++)
        {
            fish[i].Hide();
        }

        for (int i = 0; i < buoys.Length; i++)
        {
            buoys[i].Deactivate();
        }

        for (int i = 0; i < boatBirds.Length; i++)
        {
            boatBirds[i].Deactivate();
        }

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
        context.SetTimeOfDay( Mathf.Clamp01( (transitionTimer + sceneTimer) / lightChangeDuration ) );

        return false;
    }

    public override void DoUpdate(SceneStateMachine context)
    {
        sceneTimer += Time.deltaTime;

        // Returns the rod from -30 to 0 at 60 degrees per second, so a pull recovers in half a
        // second.
        if (rodTargetAngle < 0) {
            rodTargetAngle = Mathf.Clamp(rodTargetAngle + 60*Time.deltaTime, -30, 0);
        }

        rodAngle = Smoothing.SpringSmooth(rodAngle, rodTargetAngle, ref rodAngleSpeed, 0.1f, Time.deltaTime);
        rodBase.localRotation = Quaternion.AngleAxis(rodAngle, Vector3.right);

        if (!whaleTriggered && sceneTimer > whaleTime) {
            whaleTriggered = true;
            StartWhale();
        }

        if (!fishIsCurious && sceneTimer > fishCuriousTime) {
            fishIsCurious = true;
            fishScared = false;
            fish[0].Curious();
            fish[0].move = false;
        }

        if (!fishScared && !fishPulling && sceneTimer > fishPullTime) {
            fishPulling = true;
        }

        // While pulling, rodTarget is rerolled each frame in [2, 9), making the rod twitch;
        // -rodAngle/30 runs from 0 at rest to about 1 at a full pull and adds to the bend.
        if (fishPulling) {
            rodTarget = 2 + 3*Random.value + 4*Random.value;
            rod.rodBend = Smoothing.SpringSmooth(rod.rodBend + 0.5f*(-rodAngle/30), rodTarget + 0.5f*(-rodAngle/30), ref rodSpeed, 0.2f, Time.deltaTime);

            if (fishCaught) {
                fishDistance = Mathf.Clamp(fishDistance - Time.deltaTime, -2, 0);
                // Bobber sinks by a tenth of the bend plus the hooked depth, e.g. bend 6 and
                // fishDistance -1 give an offset of -1.6.
                bobbleBerg.offset = -0.1f*rod.rodBend + fishDistance;
            } else {
                bobbleBerg.offset = -0.1f*rod.rodBend;
            }
            
            // Moves the fish a fraction clamp01(3·dt) of the way toward a point 0.4 below the
            // bobber, about 5% per frame at 60 fps.
            fish[0].transform.position += Mathf.Clamp01(3f*Time.deltaTime)*(bobble.position + new Vector3(0,-0.4f,0) - fish[0].transform.position);

            rod.blendFactor = Mathf.Clamp(rod.blendFactor + Time.deltaTime, 0.2f, 0.5f) + 0.15f*(-rodAngle/30);
        } else {
            // Without a pull the bobber rises toward 0 at (1 + |offset|) units per second, so
            // deeper offsets recover faster; an offset of -2 rises at 3 units/s.
            bobbleBerg.offset = Mathf.Clamp(bobbleBerg.offset + (1 + Mathf.Abs(bobbleBerg.offset))*Time.deltaTime, -5f, 0f);

            rod.rodBend = Smoothing.SpringSmooth(rod.rodBend + 0.5f*(-rodAngle/30), 2f + 0.5f*(-rodAngle/30), ref rodSpeed, 0.2f, Time.deltaTime);

            rod.blendFactor = Mathf.Clamp(rod.blendFactor - Time.deltaTime, 0.2f, 0.5f) + 0.15f*(-rodAngle/30);
        }

        // Modulo keeps the window valid on any loop of the clip; didBreach limits the effect to
        // once, and the breach scares the fish and ends any catch.
        if (!didBreach && breachState.normalizedTime % 1 > 0.027f && breachState.normalizedTime % 1 < 0.20f) {
            whaleBreach.Play(1f, false);
            didBreach = true;

            fishScared = true;
            fish[0].EndCurious();
            fish[0].move = true;
            fishPulling = false;
            fishCaught = false;
            fish[0].EndCaught();
            fish[0].movementSpeed = 2f;
        }

        // Splash fires once, later in the same clip window than the breach.
        if (!didSplash && breachState.normalizedTime % 1 > 0.105f && breachState.normalizedTime % 1 < 0.20f) {
            whaleSplash.Play("splash");
            whaleCrash.Play(1f, false);
            whaleSplash.gameObject.SetActive(true);
            didSplash = true;
        }

        if (didSplash && splashState.normalizedTime > 0.99f) {
            whaleSplash.gameObject.SetActive(false);
        }

        // With PlayAll the scene moves on to the beach text; otherwise one toast is shown and the
        // scene stays.
        if (sceneTimer > SceneDuration) {
            if (context.PlayAll) {
                context.TransitionToTargetState(context.beachTextState);
            } else if(!didToast) {
                Toaster.Instance.Toast();
                didToast = true;
            }
            return;
        }
    }

    public override void DoLateUpdate(SceneStateMachine context)
    {
        context.SetTimeOfDay( Mathf.Clamp01( (transitionTimer + sceneTimer) / lightChangeDuration ) );
    }

    /// <summary>
    /// Every gaze pull jerks the rod to -30 and reels the fish 0.1 closer; a pulling fish is
    /// hooked, while a fish that is only curious is scared away at double speed.
    /// </summary>
    private void PullLine() {
        fishDistance = Mathf.Clamp(fishDistance + 0.1f, -2, 0);

        rodTargetAngle = -30;

        if (fishPulling) {
            fish[0].Caught();
            fishCaught = true;
        } else if (fishIsCurious) {
            fishScared = true;
            fish[0].EndCurious();
            fish[0].move = true;
            fish[0].movementSpeed = 2f;
        }
    }
}
