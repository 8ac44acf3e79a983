/*
 * Lets the player plant flowers on the ground by pulling the trigger while pointing. A ray from
 * the VR input along its direction, masked to the Ground layer, gives the hit point. DoLateUpdate
 * moves a preview object there each frame, and DoUpdate places a pooled flower there on trigger.
 * After sceneTimer passes SceneDuration the scene moves on or shows one toast.
 */
using UnityEngine;
using Curvaceous;

public class FlowerState : SceneState 
{
    [System.Serializable]
    public class FlowerCluster {
        [HideInInspector]
        public Vector3 normalizedVector;
        public Transform target;

        public GazeTarget gazeTarget;
        public Material clusterMaterial;

        [HideInInspector]
        public float growth;
        [HideInInspector]
        public float targetGrowth;
        [HideInInspector]
        public float flowerTime;
        public void FlowerClick() {
        }
    }

    [SerializeField]
    private GameObject grass;
    [SerializeField]
    private Transform flowerGroup;
    [SerializeField]
    private Transform spawnPoint;

    /// <summary>
    /// Cluster data is serialized for the inspector; nothing else in this class reads it.
    /// </summary>
    [SerializeField]
    private FlowerCluster[] FlowerClusters;
    [SerializeField]
    private Material sedge;
    [SerializeField]
    private GameObject deco;

    [SerializeField]
    private GameObject flowerPreview;
    [SerializeField]
    private GameObject[] flowerPool;
    [SerializeField]
    private MeshRenderer[] flowerPoolRenderers;
    /// <summary>
    /// Index of the next pooled flower to place; picked at random after each placement.
    /// </summary>
    private int flowerPoolIdx = 0;
	private int groundMask;

    private bool didToast = false;
    private Vector3 hitPoint;
    private float lastClick = -1f;

    public override void StateAwake(SceneStateMachine context)
    {
        deco.SetActive(false);
        DisableFlowerPool();
        flowerPreview.SetActive(false);

		// Bit mask holding only the Ground layer, so the raycasts ignore every other layer.
		groundMask = 1 << LayerMask.NameToLayer("Ground");
    }

    public override void InitializeState(SceneStateMachine context)
    {
        base.InitializeState(context);

        grass.SetActive(false);
    }

    private void DisableFlowerPool()
    {
        for(int i = 0; i < flowerPool.Length; ++i)
        {
            flowerPool[i].SetActive(false);
        }
    }

    /// <summary>
    /// Casts up to 200 units and stores the ground hit in hitPoint, which both the preview and
    /// flower placement read.
    /// </summary>
    private bool Raycast()
    {
        RaycastHit hit;
		if (Physics.Raycast(VRInput.Instance.Position, VRInput.Instance.Direction, out hit, 200f, groundMask))
        {
            hitPoint = hit.point;
            return true;
        }
        return false;
    }

    public override void PrimeState(SceneStateMachine context)
    {
        base.PrimeState(context);
        context.SetIsland(1);
        
        context.SetOcean(0);
        DisableFlowerPool();
        flowerPreview.SetActive(true);

        context.birdSceneEnviro.SetActive( false );
        context.fishingSceneEnviro.SetActive( false );
        context.infoSceneEnviro.SetActive( false );

        deco.SetActive(true);

        didToast = false;

        grass.SetActive(true);

        context.SetPlayerPosition( spawnPoint.position );
        AmbientSoundManager.Instance.SetAmbientLevel("water", 0);
        AmbientSoundManager.Instance.SetAmbientLevel("wind", 0.4f);
    }

    public override void EnterState(SceneStateMachine context)
    {
        base.EnterState(context);
        
        context.ShowLookDown();

        context.FadeUpScene(FadeInDuration);
    }

    public override bool BeginExitState(SceneStateMachine context)
    {
        context.FadeOutScene(TransitionDuration);
        return false;
    }

    public override void ExitState(SceneStateMachine context)
    {
        grass.SetActive(false);

        base.ExitState(context);

        flowerPreview.SetActive(false);
        deco.SetActive(false);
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
        return false;
    }

    public override void DoUpdate(SceneStateMachine context)
    {
        sceneTimer += Time.deltaTime;

        // The flower sound plays on every trigger frame, even when the 0.05 s throttle or a missed
        // ray stops placement.
        if(VRInput.Instance.Triggered)
        {
            AmbientSoundManager.Instance.PlayUIFlower();

            if(Time.time > lastClick + 0.05f && Raycast())
            {
                lastClick = Time.time;

                GameObject fl = flowerPool[flowerPoolIdx];

                fl.transform.position = hitPoint;
                fl.SetActive(true);

                // The placed flower's material gets the negated current time in x and 0.5 in y.
                flowerPoolRenderers[flowerPoolIdx].material.SetVector("_FlowerParams", new Vector4(-Time.time, 0.5f, 0, 0));

                // Tries up to 10 random slots for an inactive flower; if all tries hit active
                // ones, the last pick is reused and that flower jumps to the next click point.
                for(int i = 0; flowerPool[flowerPoolIdx].active && i < 10; ++i)
                {
                    flowerPoolIdx = Random.Range(0, flowerPool.Length);
                }
            }
        }
        
        if (sceneTimer > SceneDuration) {
            if (context.PlayAll) {
                context.TransitionToTargetState(context.auroraTextState);
            } else if (!didToast) {
                Toaster.Instance.Toast();
                didToast = true;
            }
            return;
        }
    }

    public override void DoLateUpdate(SceneStateMachine context)
    {
        context.SetTimeOfDay( Mathf.Clamp01( (transitionTimer + sceneTimer) / lightChangeDuration ) );

        // When the ray misses, the preview stays where it last hit.
        if(Raycast())
        {
            flowerPreview.transform.position = hitPoint;
        }
    }

    private void OnDrawGizmos()
    {
    }
}
