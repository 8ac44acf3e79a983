/*
 * Runs the bird-and-whale scene as a state machine stepped once per frame. PrimeState resets the
 * birds and whales and starts the two lead birds flying in on their approach curves. Each frame,
 * DoUpdate advances navState from Preflight through the waiting states to TakeOff, Flocking and
 * Following. Gaze callbacks, wired up in EnterState and removed in BeginExitState, advance the
 * waiting states. sceneTimer, which also drives the time of day, only starts counting at TakeOff,
 * so the scene's duration is measured from the lead birds' departure.
 */
using UnityEngine;
using Curvaceous;

public class BirdState : SceneState 
{
    /// <summary>
    /// Stages of the scene in the order DoUpdate and the gaze handlers walk them; the gaze handlers
    /// treat None as "ignore everything".
    /// </summary>
    public enum NavState {
        None, 
        Preflight, 
        WaitingToStart, 
        WaitingToTakeOff,
        TakeOff, 
        Flocking, 
        Following,
        Done
    }
    
    [SerializeField]
    private Transform spawnPoint;
    [SerializeField]
    private Bird birdOne;
    [SerializeField]
    private Bird birdTwo;
    [SerializeField]
    private Transform birdOneLandPoint;
    [SerializeField]
    private Transform birdTwoLandPoint;

    [SerializeField]
    private AbstractCurve approachCurve1;
    [SerializeField]
    private AbstractCurve approachCurve2;

    [SerializeField]
    private AbstractCurve birdCurve1;
    [SerializeField]
    private AbstractCurve birdCurve2;

    [SerializeField]
    private BirdAnimation birdAnimation;

    [SerializeField]
    private Transform facing;

    [SerializeField]
    private Transform player;

    /// <summary>
    /// Seconds between the lead birds' takeoff and the player starting to follow; copied into
    /// takeoffDelayTimer when TakeOff runs.
    /// </summary>
    private float takeoffDelay = 1.05f;
    private float takeoffDelayTimer = 0.45f;

    [SerializeField]
    private float whaleSpeed = 1f;
    [SerializeField]
    private Transform whale1;
    [SerializeField]
    private Transform whale2;
    [SerializeField]
    private Animation whale1Anim;
    [SerializeField]
    private Animation whale2Anim;

    /// <summary>
    /// Whale local positions captured in InitializeState so PrimeState can put them back after they
    /// have swum forward.
    /// </summary>
    private Vector3 whale1Pos;
    private Vector3 whale2Pos;

    public ICurve takeOffCurve;
    public ICurve holdingCurve;

    /// <summary>
    /// Guards the one-time activation of the second cliff flock once sceneTimer passes 8 seconds.
    /// </summary>
    private bool birdsActive = false;
    public NavState navState;
    private Vector3 birdVector;
    private Vector3 birdEndPtVector;
    private Vector3 offset;

    /// <summary>
    /// Seconds since EnterState; after 35 the waiting states force the takeoff as if bird two had
    /// been gazed at.
    /// </summary>
    private float didntTurnMyHeadTimer = 0f;

    /// <summary>
    /// Curve mover for the player; kept inactive until Flocking hands over, and its progress is
    /// zeroed on initialize and prime.
    /// </summary>
    public CurveMovementStrategy playerMovement;

    private Vector3 flockStartPosition;
    /// <summary>
    /// Counts only while both lead birds are on the ground during Preflight.
    /// </summary>
    private float birdPreflightTimer;
    /// <summary>
    /// Time.time before which no squawk is played; pushed 1–2 s ahead in WaitingToStart and 1–3 s
    /// ahead in WaitingToTakeOff.
    /// </summary>
    private float lastSquawk;

    [SerializeField]
    private Bird[] cliffBirds;
    [SerializeField]
    private Bird[] cliffBirds2;

    public override void StateAwake(SceneStateMachine context)
    {
        // hide birds
        for (int i = 0; i < cliffBirds.Length; i++)
        {
            cliffBirds[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < cliffBirds2.Length; i++)
        {
            cliffBirds2[i].gameObject.SetActive(false);
        }

        // Hides every bird and both whales until PrimeState shows them.
        birdOne.Disable();
        birdTwo.Disable();
        birdOne.gameObject.SetActive(false);
        birdTwo.gameObject.SetActive(false);

        whale1.gameObject.SetActive( false );
        whale2.gameObject.SetActive( false );
    }

    public override void InitializeState(SceneStateMachine context)
    {
        // Runs before the whales are moved, so these are the authored start positions that
        // PrimeState restores.
        whale1Pos = whale1.localPosition;
        whale2Pos = whale2.localPosition;

        birdOne.Reset(  );
        birdTwo.Reset(  );

        for( int i = 0; i < cliffBirds.Length; ++i )
        {
            cliffBirds[i].Reset(  );
        }

        for( int i = 0; i < cliffBirds2.Length; ++i )
        {
            cliffBirds2[i].Reset(  );
        }

        playerMovement.active = false;
        playerMovement.progress = 0;
    }

    public override void PrimeState(SceneStateMachine context)
    {
        base.PrimeState(context);
        context.SetIsland(0);
        context.birdSceneEnviro.SetActive( true );
        context.fishingSceneEnviro.SetActive( true );
        context.infoSceneEnviro.SetActive( false );
        
        birdOne.gameObject.SetActive( true );

        birdTwo.gameObject.SetActive( true );

        birdOne.Reset(  );
        birdTwo.Reset(  );

        for( int i = 0; i < cliffBirds.Length; ++i )
        {
            cliffBirds[i].gameObject.SetActive(true);
            cliffBirds[i].Reset(  );
        }

        birdsActive = false;

        for( int i = 0; i < cliffBirds2.Length; ++i )
        {
            cliffBirds2[i].Reset(  );
        }

        playerMovement.active = false;
        playerMovement.progress = 0;

        // Both whales restart from their stored spots with their swim clips offset and sped
        // differently, so they do not move in step.
        context.SetPlayerPosition( spawnPoint.position );
        AmbientSoundManager.Instance.SetAmbientLevel("water", 0);
        AmbientSoundManager.Instance.SetAmbientLevel("wind", 1);

        whale1.localPosition = whale1Pos;
        whale2.localPosition = whale2Pos;
        whale1.gameObject.SetActive( true );
        whale2.gameObject.SetActive( true );

        whale1Anim["swim"].normalizedTime = 0.25f;
        whale1Anim["swim"].speed = 0.81f;
        whale2Anim["swim"].speed = 1.4f;

        whale1Anim.Play();
        whale2Anim.Play();

        context.SetOcean(1);

        // Lead birds first fly their approach curves in; Preflight swaps each to its perch curve
        // once it has stopped flying.
        birdOne.movement.curve = approachCurve1;
        birdTwo.movement.curve = approachCurve2;

        birdOne.Takeoff();
        birdTwo.Takeoff();
    }

    public override void EnterState(SceneStateMachine context)
    {
        base.EnterState(context);

        context.ShowLookDown(  );
        // Resets the 35 s fallback and the preflight wait on every entry, so a re-entered scene
        // waits the full time again.
        didntTurnMyHeadTimer = 0f;

        context.FadeUpScene( FadeInDuration );
        
        birdPreflightTimer = 0;
        navState = NavState.Preflight;

        // Subscribed here and removed in BeginExitState; without the removal, each re-entry would
        // add another copy of each handler.
        birdOne.OnGazeCompleted += BirdOneGazeCompleted;
        birdTwo.OnGazeCompleted += BirdTwoGazeCompleted;
        for (int i = 0; i < cliffBirds.Length; i++)
        {
            cliffBirds[i].OnGazeCompleted += CliffBirdGazeComplete;
        }
    }

    public override bool BeginExitState(SceneStateMachine context)
    {
        context.FadeOutScene(TransitionDuration);
        birdOne.OnGazeCompleted -= BirdOneGazeCompleted;
        birdTwo.OnGazeCompleted -= BirdTwoGazeCompleted;
        for (int i = 0; i < cliffBirds.Length; i++)
        {
            cliffBirds[i].OnGazeCompleted -= CliffBirdGazeComplete;
        }
        // None makes every gaze handler a no-op, and DoUpdate's switch has no case for it.
        navState = NavState.None;
        return false;
    }

    public override void ExitState(SceneStateMachine context)
    {
        birdOne.Disable();
        birdTwo.Disable();
        birdOne.gameObject.SetActive(false);
        birdTwo.gameObject.SetActive(false);

        whale1.gameObject.SetActive( false );
        whale2.gameObject.SetActive( false );

        for( int i = 0; i < cliffBirds.Length; ++i )
        {
            cliffBirds[i].gameObject.SetActive(false);
        }

        for( int i = 0; i < cliffBirds2.Length; ++i )
        {
            cliffBirds2[i].gameObject.SetActive(false);
        }

        playerMovement.active = false;

        base.ExitState(context);
    }

    public override bool DoExitUpdate(SceneStateMachine context)
    {
        // Whales keep swimming along their own forward axes during the fade-out.
        whale1.localPosition += whaleSpeed * Time.deltaTime * whale1.forward;
        whale2.localPosition += whaleSpeed * Time.deltaTime * whale2.forward;

        transitionTimer += Time.deltaTime;

        if (transitionTimer > TransitionDuration) {
            return true;
        }

        return false;
    }

    public override bool DoExitLateUpdate(SceneStateMachine context)
    {
        // Time of day is the fraction of lightChangeDuration covered by scene plus exit time,
        // clamped to 0–1; with a duration of 40 and 30 s elapsed it is 0.75.
        context.SetTimeOfDay( Mathf.Clamp01( (transitionTimer + sceneTimer) / lightChangeDuration ) );

        return false;
    }

    public override void DoUpdate(SceneStateMachine context)
    {
        // Whales advance whaleSpeed units per second along their own forward axes, e.g. 1 unit/s
        // gives about 0.0167 per frame at 60 fps.
        didntTurnMyHeadTimer += Time.deltaTime;

        whale1.localPosition += whaleSpeed * Time.deltaTime * whale1.forward;
        whale2.localPosition += whaleSpeed * Time.deltaTime * whale2.forward;

        switch (navState) {
            // Each lead bird is retargeted as soon as it lands; the 2.5 s countdown only runs
            // while both are down, and then their gaze targets are enabled.
            case NavState.Preflight:
                if (!birdOne.InFlight) {
                    birdOne.movement.curve = birdCurve1;
                }
                if (!birdTwo.InFlight) {
                    birdTwo.movement.curve = birdCurve2;
                }

                if( !birdOne.InFlight && !birdTwo.InFlight ) {
                    birdPreflightTimer += Time.deltaTime;

                    if( birdPreflightTimer > 2.5f ) {
                        birdOne.Enable();
                        birdTwo.Enable();
                        navState = NavState.WaitingToStart;
                    }
                }


                break;
            case NavState.WaitingToStart:
                // Bird one calls every 1–2 seconds to draw the player's eye.
                if( lastSquawk < Time.time ) {
                    lastSquawk = Time.time + 1f + Random.value;
                    birdOne.Squawk();
                }

                // After 35 s without progress, BirdTwoGazeCompleted takes the WaitingToStart
                // branch: bird one takes off and the state jumps straight to TakeOff.
                if( didntTurnMyHeadTimer > 35 ) {
                    BirdTwoGazeCompleted(0);

                    birdOne.Disable();
                    birdTwo.Disable();
                }

                break;
            case NavState.WaitingToTakeOff:

                // Now bird two calls, every 1–3 seconds, as the sum of two random values spreads
                // the interval.
                if( lastSquawk < Time.time ) {
                    lastSquawk = Time.time + 1f + Random.value + Random.value;
                    birdTwo.Squawk();
                }

                // Fallback for this state moves to TakeOff without another bird one takeoff, since
                // bird one already left when it was gazed at.
                if( didntTurnMyHeadTimer > 35 ) {
                    BirdTwoGazeCompleted(0);

                    birdOne.Disable();
                    birdTwo.Disable();
                }

                break;
            // Runs for a single frame: disables gazing, sends bird two off, arms the follow delay,
            // then hands over to Flocking.
            case NavState.TakeOff:
                birdOne.Disable();
                birdTwo.Disable();

                // First frame on which sceneTimer grows, so SceneDuration is counted from here.
                sceneTimer += Time.deltaTime;
                context.HideLookDown();
                
                birdTwo.Squawk();
                birdTwo.Takeoff();

                takeoffDelayTimer = takeoffDelay;

                if( context.PlayAll )
                {
                    AmbientSoundManager.Instance.PlayMainMusic();
                }

                navState = NavState.Flocking;
                break;
            // Waits takeoffDelay seconds (1.05 s) after takeoff before the player's curve movement
            // takes over.
            case NavState.Flocking:
                sceneTimer += Time.deltaTime;

                takeoffDelayTimer -= Time.deltaTime;
                if (takeoffDelayTimer < 0) {
                    // Called before activation so the mover captures its offset from where the
                    // player is at this moment.
                    playerMovement.SetOffset();
                    playerMovement.active = true;
                    navState = NavState.Following;
                }

                break;
            // Cliff birds take off when the player gets within their join radius; squared lengths
            // are compared to avoid a square root, so a 10-unit radius means birdJoinSqrDistance
            // is 100.
            case NavState.Following:
                sceneTimer += Time.deltaTime;

                for( int i = 0; i < cliffBirds.Length; ++i )
                {
                    if( !cliffBirds[i].InFlight )
                    {
                        Vector3 delta = player.position - cliffBirds[i].transform.position;
                        float distSqr = Vector3.Dot(delta, delta);

                        if( distSqr < cliffBirds[i].birdJoinSqrDistance )
                        {
                            cliffBirds[i].Takeoff();
                        }
                    }
                }

                // The second cliff flock is shown only once, 8 seconds after takeoff.
                if( !birdsActive && sceneTimer > 8 )
                {
                    birdsActive = true;
                    for( int i = 0; i < cliffBirds2.Length; ++i )
                    {
                        cliffBirds2[i].gameObject.SetActive(true);
                    }
                }

                for( int i = 0; i < cliffBirds2.Length; ++i )
                {
                    if( !cliffBirds2[i].InFlight )
                    {
                        Vector3 delta = player.position - cliffBirds2[i].transform.position;
                        float distSqr = Vector3.Dot(delta, delta);

                        if( distSqr < cliffBirds2[i].birdJoinSqrDistance )
                        {
                            cliffBirds2[i].Takeoff();
                        }
                    }
                }

                break;
        }

        // Checked every frame, but sceneTimer only grows from TakeOff on, so no transition can
        // happen while waiting for the player's gaze.
        if (sceneTimer > SceneDuration) {
            if (context.PlayAll) {
                context.TransitionToTargetState(context.fishingTextState);
            } else {
                context.TransitionToTargetState(context.menuState);
            }
            return;
        }
    }

    public override void DoLateUpdate(SceneStateMachine context)
    {
        context.SetTimeOfDay( Mathf.Clamp01( (transitionTimer + sceneTimer) / lightChangeDuration ) );
    }

    /// <summary>
    /// In the Following stage, gazing at an idle cliff bird launches it; idx indexes cliffBirds, so
    /// it must be that bird's position in the array.
    /// </summary>
    public void CliffBirdGazeComplete(int idx)
    {
        switch(navState) {
            case NavState.None:
                break;
            case NavState.WaitingToStart:
                break;
            case NavState.TakeOff:
                break;
            case NavState.Flocking:
                break;
            case NavState.Following:
                cliffBirds[idx].Takeoff();
                cliffBirds[idx].Squawk();
                break;
            case NavState.Done:
                break;
        }
    }

    /// <summary>
    /// Gazing at bird one in WaitingToStart sends it off and moves to WaitingToTakeOff, where bird
    /// two must be gazed at next.
    /// </summary>
    public void BirdOneGazeCompleted(int idx) {
        switch(navState) {
            case NavState.None:
                break;
            case NavState.WaitingToStart:
                birdOne.Squawk();
                navState = NavState.WaitingToTakeOff;
                birdOne.Takeoff();
                break;
            case NavState.TakeOff:
                break;
            case NavState.Flocking:
                break;
            case NavState.Following:
                break;
            case NavState.Done:
                break;
        }
    }

    /// <summary>
    /// Also called by the 35 s fallback with idx 0; the argument is not used.
    /// </summary>
    public void BirdTwoGazeCompleted(int idx) {
        switch(navState) {
            case NavState.None:
                break;
            // Bird two gazed at first: bird one leaves anyway and the scene skips
            // WaitingToTakeOff, so both birds still depart.
            case NavState.WaitingToStart:
                birdOne.Squawk();
                birdOne.Takeoff();
                navState = NavState.TakeOff;
                break;
            case NavState.WaitingToTakeOff:
                navState = NavState.TakeOff;
                break;
            case NavState.TakeOff:
                break;
            case NavState.Flocking:
                break;
            case NavState.Following:
                break;
            case NavState.Done:
                break;
        }
    }
}
