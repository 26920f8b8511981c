/*
 * Moves the camera toward a player object every update, adds a random shake offset while a shake
 * runs, then pushes the camera back so its view stays inside the current area's bounds.
 * UpdateFunction runs each frame in a fixed order: fetch the bounds if none are set, measure the
 * world-space view from the screen corners, update the shake, ease toward the player, then clamp.
 * The view size from CalculateViewport is shared state that the clamp and the gizmos both read.
 */
using UnityEngine;

public class CameraPlayerFollower : MonoBehaviour
{
 
    public GameObject playerObject;

    /// <summary>
    /// Interpolation factor given to Vector3.Lerp on each step. A value of 1 puts the camera on the
    /// player at once and 0 leaves it still. With 0.1, a camera at x 0 and a player at x 100 moves
    /// to x 10 on that step.
    /// </summary>
    public float directness;

    public float shakeDuration;
    public float shakeCounter;
    public float shakeIntensity;
    public int shakeSkipFrames;
    public int shakeFramesCounter;

    public ShakeStyle shakeStyle;

    public Vector3 currentOffset;

    private Camera cam;

    private CameraWorldViewport cameraWorldViewport;

    private FadeUtil fadeUtil;

    private float worldWidth;
    private float worldHeight;

    private string lastEffect;

    private GameObject effectContainer;

    private CameraBounds currentBounds;

    public FadeUtil FadeUtil
    {
        get{ return fadeUtil;}
    }

    public CameraBounds CurrentBounds {
        get {
            return currentBounds;
        }
        set {
            currentBounds = value;
        }
    }

    public bool useFixedUpdate = true;

    void Start ()
    {
        cam = gameObject.GetComponent<Camera>();
        fadeUtil = gameObject.GetComponent<FadeUtil>();
    }

    /// <summary>
    /// Only one of Update and FixedUpdate runs the follow step, chosen by useFixedUpdate. Because
    /// directness is applied per call, the camera's speed depends on which loop runs it.
    /// </summary>
    void Update ()
    {
        if (useFixedUpdate)
            return;

        UpdateFunction(directness);
    }

    void FixedUpdate ()
    {
        if (!useFixedUpdate)
            return;
        
        UpdateFunction(directness);
    }

    /// <summary>
    /// Projects the screen corners to world space at depth 0; worldWidth and worldHeight are the
    /// spans between the bottom-left and top-right points. Nothing is measured until Start has
    /// found the Camera.
    /// </summary>
    private void CalculateViewport ()
    {
        if (cam != null)
        {
            if (cameraWorldViewport == null)
            {
                cameraWorldViewport = new CameraWorldViewport();
            }

            cameraWorldViewport.position = cam.transform.position;
            cameraWorldViewport.zero = cam.ScreenToWorldPoint(new Vector3(0,0,0));
            cameraWorldViewport.hMax = cam.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0));
            cameraWorldViewport.vMax = cam.ScreenToWorldPoint(new Vector3(0, Screen.height, 0));
            cameraWorldViewport.max = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));

            worldWidth = cameraWorldViewport.max.x - cameraWorldViewport.zero.x;
            worldHeight = cameraWorldViewport.max.y - cameraWorldViewport.zero.y;
        }
    }

    public void SnapToPlayer ()
    {
        var targetPosition = playerObject.transform.position + currentOffset;

        transform.position = new Vector3(targetPosition.x, targetPosition.y, transform.position.z);

        LimitCameraInsideBounds();
    }

    private void UpdateFunction (float followSpeed)
    {
        // Bounds are fetched from the current area only while none are set; after that they change
        // only through CurrentBounds.
        if (currentBounds == null && CoreSystems.GameMaster != null && CoreSystems.GameMaster.CurrentArea != null)
        {
            currentBounds = CoreSystems.GameMaster.CurrentArea.CalculateCameraBounds();
        }

        if (playerObject == null)
            return;

        CalculateViewport();

        if (cameraWorldViewport == null)
            return;


        handleCameraShaking();

            // Both ends carry the shake offset, so the result is the plain follow step plus the
            // whole offset.
            var targetPosition = Vector3.Lerp(transform.position + currentOffset, playerObject.transform.position + currentOffset, followSpeed);

            transform.position = new Vector3(targetPosition.x, targetPosition.y, transform.position.z);

            LimitCameraInsideBounds();
    }

    private void handleCameraShaking ()
    {
        if (shakeDuration > 0)
        {
            shakeCounter += Time.deltaTime;
            shakeFramesCounter ++;

            // With shakeSkipFrames 3, a new offset is drawn on every third frame and held in
            // between, while shake time still advances on the skipped frames.
            if (shakeSkipFrames > 0)
            {
                if (shakeFramesCounter < shakeSkipFrames)
                    return;
            }
            
            float percentComplete = shakeCounter / shakeDuration;
            // GradualDecrease-style decay: at 25% done with intensity 4 the offset range is ±3; GROW
            // inverts this to ±1.
            float damper = (1f - percentComplete) * shakeIntensity;

            if (shakeStyle == ShakeStyle.GROW)
                damper = (percentComplete * shakeIntensity);

           
            
            currentOffset = new Vector3(Random.Range(-damper, damper), Random.Range(-damper, damper), 0f);

            shakeFramesCounter = 0;
            
            // On the frame the counter passes the duration, the offset just drawn is replaced by
            // zero and all shake fields reset, so the next update follows the player plainly.
            if(shakeCounter > shakeDuration)
            {
                shakeCounter = 0f;
                shakeDuration = 0f;
                shakeIntensity = 0f;
                shakeSkipFrames = 0;
                shakeFramesCounter = 0;
                currentOffset = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Starts a shake only if the source is in hearing range and the duration is above 0. A new
    /// shake replaces a running one and restarts its timer.
    /// </summary>
    public void ShakeCamera (CameraShakeOnDestruct shakeParams, Vector3 position)
    {
        if (CoreSystems.SoundManager.isInHearingRange (position))
        {
            if (shakeParams.duration > 0)
            {
                shakeDuration = shakeParams.duration;
                shakeCounter = 0f;
                shakeIntensity = shakeParams.intensity;
                shakeSkipFrames = shakeParams.skipFrames;
                shakeStyle = shakeParams.style;
            }
        }
    }

    /// <summary>
    /// Keeps half the view size between the camera and each edge of the rectangle from Anchor to
    /// Anchor plus Size. With Anchor.x 0, Size.x 100 and worldWidth 40, x is held in 20..80. The
    /// upper check runs last, so it wins when the bounds are narrower than the view: Size.x 30
    /// gives 20..10, and x ends at 10.
    /// </summary>
    void LimitCameraInsideBounds()
    {
        CalculateViewport();

        if (cameraWorldViewport == null || currentBounds == null)
            return;

        if (transform.position.x < currentBounds.Anchor.x + worldWidth / 2f)
        {
            transform.position = new Vector3(currentBounds.Anchor.x + worldWidth / 2f, transform.position.y, transform.position.z);
        }

        if (transform.position.x > (currentBounds.Anchor.x + currentBounds.Size.x) - worldWidth / 2f)
        {
            transform.position = new Vector3((currentBounds.Anchor.x + currentBounds.Size.x) - worldWidth / 2f, transform.position.y, transform.position.z);
        }

        if (transform.position.y < currentBounds.Anchor.y + worldHeight / 2f)
        {
            transform.position = new Vector3(transform.position.x, currentBounds.Anchor.y + worldHeight / 2f, transform.position.z);
        }

        if (transform.position.y > (currentBounds.Anchor.y + currentBounds.Size.y) - worldHeight / 2f)
        {
            transform.position = new Vector3(transform.position.x, (currentBounds.Anchor.y + currentBounds.Size.y) - worldHeight / 2f, transform.position.z);
        }
    }


    /// <summary>
    /// Null removes every effect child. A prefab whose name matches the last one shown does
    /// nothing, so an instance is kept across repeated calls with the same prefab.
    /// </summary>
    public void RefreshEffect (GameObject effectPrefab)
    {
        // Created on first use as a child 5 units ahead on the camera's local z, then reused.
        if (effectContainer == null)
        {
            var parentGO = new GameObject();
            parentGO.name = "EffectContainer";
            parentGO.transform.parent = transform;
            parentGO.transform.localRotation = Quaternion.identity;
            parentGO.transform.localPosition = new Vector3(0, 0, 5);
            effectContainer = parentGO;
        }
        

        if (effectPrefab == null)
        {
            // Destroy is deferred to end of frame, so childCount does not shrink inside the loop
            // and GetChild(i) reaches every child.
            for (int i = 0; i < effectContainer.transform.childCount; i++)
            {
                Destroy(effectContainer.transform.GetChild(i).gameObject);
            }
            lastEffect = null;

        }else{

            if (effectPrefab.name == lastEffect)
                return;
           
            lastEffect = effectPrefab.name;

            for (int i = 0; i < effectContainer.transform.childCount; i++)
            {
                Destroy(effectContainer.transform.GetChild(i).gameObject);
            }

            var item = (GameObject)Instantiate(effectPrefab);
            item.transform.parent = effectContainer.transform;
            item.transform.localPosition = Vector3.zero;
        }

    }

        void OnDrawGizmos ()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(transform.position, new Vector3(worldWidth, worldHeight, 16f));

            Gizmos.color = Color.red;
            if (currentBounds != null)
            Gizmos.DrawWireCube(currentBounds.Midpoint, currentBounds.Size);
        }
}
