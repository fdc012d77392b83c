/*
 * Runs one round of a tap-to-break falling-ball game: taps raycast onto tagged blocks to destroy
 * them for points, and new tower parts with portals are spawned as the camera descends. Entering a
 * portal shrinks the ball into it, teleports it to a release point and runs a slow-motion tween,
 * while consecutive portals build toward a timed perfect state that raises all point values.
 * Score, straightUsedPortals, IsInPerfectState and isInSlowMotion are shared between input,
 * trigger and tween callbacks. Awake caches components and resets materials, Start turns physics
 * off, Play turns it on and builds the first parts, and Update, LateUpdate and the collision
 * callbacks do nothing while isRunning is false. A "Dead" trigger reports statistics, ends the run
 * and muffles the soundtrack.
 */
using DG.Tweening;
using GameAnalyticsSDK;
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(TowerGenerator))]
public class HexagonController : MonoBehaviour
{
    /// <summary>
    /// A tapped collider needs this tag as well as a layer in destroyableLayerMask to be broken;
    /// the same tag marks what counts as a hard landing in OnCollisionEnter2D.
    /// </summary>
    private const string destroyableTagName = "Destroyable";
    /// <summary>
    /// Design event names sent to GameAnalytics on game over, with the final score and the number
    /// of portals used.
    /// </summary>
    private const string scoreEventName = "Difficulty:Score";
    private const string portalEventName = "Difficulty:Portal";

    [SerializeField] private ProgressManager progressManager;
    [SerializeField] private LayerMask destroyableLayerMask;
    [SerializeField] private EffectsManager effectsManager;
    [SerializeField] private Color destructionParticleColor, destructionParticleSecondColor;

    [Header("Destroying")]
    [SerializeField] private float hitRayLength = 15f;
    /// <summary>
    /// Read only for the heavy-landing vibration; tap and portal vibrations ignore it.
    /// </summary>
    public bool isVibrationOn = true;
    private int latestUsedPrefabInd = -1;
    private RaycastHit2D hitResult;

    [Header("Tower Generation")]
    [SerializeField] private Transform towerPartsParent;
    [SerializeField] private Transform floorTransform;
    /// <summary>
    /// Each Update adds one part while the floor is closer than this vertically to the camera, so
    /// parts keep being added frame by frame until the floor is pushed past this distance.
    /// </summary>
    [SerializeField] private float maxGenerateDistance;
    /// <summary>
    /// Newest spawned part; its StitchPoint places the next part and its portals, and null makes
    /// the next part spawn relative to the current center point.
    /// </summary>
    private TowerPart lastPart;
    private TowerGenerator towerGenerator;

    [Header("Camera")]
    [SerializeField] private float towerWidth = 1.5f;
    [SerializeField] private float cameraVerticalOffset = -2f;
    /// <summary>
    /// Fraction of the remaining gap the camera closes each LateUpdate; 0.5 halves it every frame.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float cameraFollowCoherence = 0.5f;
    private Camera cam;

    [Header("Portal")]
    [SerializeField] private AnimationCurve slowMotionCurve;
    [SerializeField, Range(0, 10f)] private float portalSlowMoDuration;
    [SerializeField, Range(0f, 1f)] private float slowMotionTimescale;
    [SerializeField, Range(0f, 20f)] private float portalFiringSpeed = 1f;

    [SerializeField] private float portalAbsoluteXPos = 2f;
    [SerializeField] private Transform portalReleaseTransform;
    [SerializeField] private Collider2D portalActivatorCollider;
    [SerializeField] private Transform portalLightTransform, portalGradientTransform;
    [SerializeField, Range(0f, 1f)] private float portalBirthDuration = 0.25f;
    [SerializeField] private Ease portalBirthAnimationEase = Ease.Linear;
    [SerializeField] private SpriteRenderer flashSprite;
    private bool isInSlowMotion;
    private Tween slowMoTween;
    private int portalPositionVariations = Enum.GetNames(typeof(PortalPosition)).Length;
    private PortalPosition previousPortalPos = PortalPosition.Unset;

    [Header("Portal Generation")]
    [SerializeField] private GameObject portalPrefab;
    private int portalCount;

    [SerializeField] private Material towerMaterial;
    [SerializeField] private Material normalMaterial;
    [SerializeField] private SpriteRenderer perfectSpriteRend;
    [SerializeField] private ParticleSystem perfectParticleSystem;
    [Header("PerfectState")]
    [SerializeField] private float perfectCooldownDuration = 7f;
    [SerializeField] private int numberOfPortalsToGetPerfect = 5;
    [SerializeField] private SpriteRenderer backgroundSpriteRend;
    private Material perfectMaterial;
    /// <summary>
    /// Portals used since the last perfect reset; it is cleared only by ResetPerfectState, which
    /// runs on perfect timeout and on death.
    /// </summary>
    private int straightUsedPortals;
    private Coroutine perfectCooldownCoroutine;

    [Header("Sounds")]
    [SerializeField] private AudioSource soundTrackAudioSource;
    [SerializeField] private AudioSource sfxAudioSource;
    [SerializeField] private AudioClip hitAudioClip;
    [SerializeField, Range(0f, 1f)] private float hitSoundVolume;
    [SerializeField] private AudioClip portalAbsorbSound;
    [SerializeField, Range(0f, 1f)] private float portalSoundVolume;
    [SerializeField] private AudioClip droppedOnBlockSound;
    [SerializeField, Range(0f, 1f)] private float droppedOnBlockSoundVolume;
    [SerializeField] private AudioClip gameOverAudioClip;

    private Rigidbody2D rg2D;
    private SpriteRenderer spriteRend;
    private Vector3 initialScale;
    private Vector3 spawnPoint;
    [SerializeField] private float vertexDistortSize = 2f;
    private float lastShakeTime;
    private bool _isRunning = false;
    private AudioLowPassFilter lowPassFilter;

    private int numberOfPerfectsInOneSession;
    private int numberOfBlocksDestroyed;

    /// <summary>
    /// Shader property IDs cached in Awake so the distort effect can set them without string
    /// lookups.
    /// </summary>
    private int vertexDistortCenterMatProp;
    private int vertexDistortSizeMatProp;
    private int vertexDistortRadiusMatProp;

    /// <summary>
    /// Setting this also enables or disables the portal activator collider, so portals stop
    /// triggering as soon as the run ends.
    /// </summary>
    public bool isRunning
    {
        get
        {
            return _isRunning;
        }
        set
        {
            _isRunning = value;
            portalActivatorCollider.enabled = value;
        }
    }

    private bool IsInPlayableZone { get { return Mathf.Abs(transform.position.x) < towerWidth; } }
    public int Score { get; private set; }
    public bool IsInPerfectState { get; private set; }

    /// <summary>
    /// Materials here are shared materials, so the opacity writes change every renderer using them.
    /// </summary>
    void Awake()
    {
        Application.targetFrameRate = 60;
        towerGenerator = GetComponent<TowerGenerator>();
        spriteRend = GetComponent<SpriteRenderer>();
        normalMaterial = spriteRend.sharedMaterial;
        perfectMaterial = perfectSpriteRend.sharedMaterial;
        initialScale = transform.localScale;
        spawnPoint = transform.position;
        cam = Camera.main;
        rg2D = GetComponent<Rigidbody2D>();
        // Set once before the first Update so shaders reading _TopPosY have a value from the first
        // frame.
        Shader.SetGlobalFloat("_TopPosY", GetCurrentCenterPoint().y);

        vertexDistortCenterMatProp = Shader.PropertyToID("_VertexDistortCenter");
        vertexDistortSizeMatProp = Shader.PropertyToID("_VertexDistortSize");
        vertexDistortRadiusMatProp = Shader.PropertyToID("_VertexDistortRadius");

        lowPassFilter = soundTrackAudioSource.GetComponent<AudioLowPassFilter>();
        // The soundtrack starts unfiltered; the filter is only enabled and swept down on game
        // over.
        lowPassFilter.cutoffFrequency = 22000f;
        lowPassFilter.enabled = false;

        perfectMaterial.SetFloat("_Opacity", 0);
        normalMaterial.SetFloat("_Opacity", 1);
    }

    private void Start()
    {
        // Physics stays off until Play, so the ball hangs at its spawn point.
        rg2D.simulated = false;
    }

    private void InitParts()
    {
        lastPart = null;
        // A player with no recorded tries gets a single tutorial part with no portal; otherwise
        // three regular parts are built, each with a portal roll.
        if (PlayerPrefs.GetInt("TryCount") == 0)
        {
            AddPart(true);
        }
        else
        {
            for (int i = 0; i < 3; i++) AddPart();
        }
    }

    void Update()
    {
        if (!isRunning) return;

        HandleInput();
        HandleTowerGeneration();

        // Update runs before LateUpdate, so this uses the camera position from the previous
        // frame's follow step.
        Shader.SetGlobalFloat("_TopPosY", GetCurrentCenterPoint().y);
    }

    void HandleTowerGeneration()
    {
        if (Mathf.Abs(floorTransform.position.y - cam.transform.position.y) < maxGenerateDistance && isRunning)
            AddPart();
    }

    void AddPart(bool tutorial = false)
    {
        // The first part goes one unit below the current center point; each later part is placed
        // at the previous part's StitchPoint, chaining the parts end to end.
        lastPart = Instantiate(towerGenerator.GetPart(tutorial),
            lastPart == null ? GetCurrentCenterPoint() + new Vector3(0, -1) : lastPart.StitchPoint.position, Quaternion.identity, towerPartsParent).GetComponent<TowerPart>();
        // The floor marker follows the newest stitch point, which is what HandleTowerGeneration
        // measures against the camera.
        floorTransform.position = lastPart.StitchPoint.position;

        if (tutorial)
        {
            // Tutorial parts get a reference back to this controller and no portal.
            lastPart.GetComponent<TutorialPart>().SetHexagon(this);
            return;
        }

        AddPortal();
    }

    void AddPortal()
    {
        // Only Left, Right and Both spawn anything; any other value returned leaves this part
        // without a portal.
        PortalPosition myPortalPos = towerGenerator.GetPortal();
        switch (myPortalPos)
        {
            case PortalPosition.Left:
                // Portals sit mirrored at ±portalAbsoluteXPos at the stitch height; with 2 that is
                // x = -2 or x = 2.
                Vector3 leftPos = new Vector3(-portalAbsoluteXPos, lastPart.StitchPoint.position.y, lastPart.StitchPoint.position.z);
                Transform leftTr = Instantiate(portalPrefab, leftPos, Quaternion.identity, towerPartsParent).GetComponent<Transform>();
                AnimatePortalBirth(leftTr);
                break;
            case PortalPosition.Right:
                Vector3 rightPos = new Vector3(portalAbsoluteXPos, lastPart.StitchPoint.position.y, lastPart.StitchPoint.position.z);
                Transform rightTr = Instantiate(portalPrefab, rightPos, Quaternion.identity, towerPartsParent).GetComponent<Transform>();
                AnimatePortalBirth(rightTr);
                break;
            case PortalPosition.Both:
                leftPos = new Vector3(-portalAbsoluteXPos, lastPart.StitchPoint.position.y, lastPart.StitchPoint.position.z);
                leftTr = Instantiate(portalPrefab, leftPos, Quaternion.identity, towerPartsParent).GetComponent<Transform>();
                AnimatePortalBirth(leftTr);
                rightPos = new Vector3(portalAbsoluteXPos, lastPart.StitchPoint.position.y, lastPart.StitchPoint.position.z);
                rightTr = Instantiate(portalPrefab, rightPos, Quaternion.identity, towerPartsParent).GetComponent<Transform>();
                AnimatePortalBirth(rightTr);
                break;
        }
    }

    void AnimatePortalBirth(Transform tr)
    {
        // The portal grows from zero to a uniform scale of 1, so the prefab's own scale is
        // replaced.
        tr.localScale = Vector3.zero;
        tr.DOScale(1f, portalBirthDuration).SetEase(portalBirthAnimationEase);
    }

    /// <summary>
    /// The flag only flips the sign of the offset: with spawn y 0, camera y 10 and offset -2, the
    /// default gives y 8 and characterPos gives y 12.
    /// </summary>
    private Vector3 GetCurrentCenterPoint(bool characterPos = false)
    {
        if (characterPos)
            return new Vector3(spawnPoint.x, cam.transform.position.y - cameraVerticalOffset + spawnPoint.y, spawnPoint.z);
        else
            return new Vector3(spawnPoint.x, cam.transform.position.y + cameraVerticalOffset + spawnPoint.y, spawnPoint.z);
    }

    void LateUpdate()
    {
        UpdateCameraPosition();
    }

    void HandleInput()
    {
        if (GetInput())
        {
            Ray ray = Camera.main.ScreenPointToRay(GetInputPosition());
            // Only the first collider on destroyableLayerMask within hitRayLength is returned, and
            // it must also carry the destroyable tag to be broken.
            hitResult = Physics2D.Raycast(ray.origin, ray.direction, hitRayLength, destroyableLayerMask);

            if (hitResult.collider && hitResult.collider.CompareTag(destroyableTagName))
            {
                UIManager.TapticVibrate(TapticPlugin.ImpactFeedback.Light);
                PlayHitSound();
                effectsManager.DoTapEffect(hitResult.point);
                // BurstParticles reads the block's BlockData from the collider before DestroyBlock
                // removes it.
                effectsManager.BurstParticles(hitResult.collider.GetComponent<BlockData>(), destructionParticleColor, destructionParticleSecondColor);
                DestroyBlock(hitResult.collider);
            }
        }
    }

    public void PauseHexagon(bool state)
    {
        // True freezes the ball as a static body; false gives it back to dynamic physics.
        rg2D.bodyType = state ? RigidbodyType2D.Static : RigidbodyType2D.Dynamic;
    }

    void PlayHitSound()
    {
        sfxAudioSource.PlayOneShot(hitAudioClip, hitSoundVolume);
    }

    void DestroyBlock(Component block)
    {
        numberOfBlocksDestroyed++;
        // A block is worth 2 during slow motion or the perfect state and 1 otherwise, and the
        // popup shows the same value.
        AddScore(((isInSlowMotion || IsInPerfectState) ? 2 : 1));
        effectsManager.SpawnScorePlus(block.transform.position, ((isInSlowMotion || IsInPerfectState) ? 2 : 1));
        Destroy(block.gameObject);
    }

    void UpdateCameraPosition()
    {
        if (!isRunning) return;

        // Only y can change; x and z keep the camera's current values.
        Vector3 cameraNewPos = cam.transform.position;

        // The target moves only when the ball sits below the camera plus offset, so the camera
        // only ever follows downward, and it holds still while the ball is outside the playable
        // zone.
        if (IsInPlayableZone)
            if (transform.position.y + cameraVerticalOffset < cam.transform.position.y)
                cameraNewPos.y = transform.position.y + cameraVerticalOffset;

        // With ball y 5, offset -2 and camera y 10, the target is 3 and a coherence of 0.5 moves
        // the camera to 6.5 this frame.
        cam.transform.position = Vector3.Lerp(cam.transform.position, cameraNewPos, cameraFollowCoherence);
    }

    bool GetInput()
    {
        return Input.GetMouseButtonDown(0);
    }

    Vector3 GetInputPosition()
    {
        return Input.mousePosition;
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (!isRunning) return;

        if (coll.CompareTag("Dead"))
        {
            // Statistics are reported and saved before the counters are zeroed below.
            GameAnalytics.NewDesignEvent(scoreEventName, Score);
            GameAnalytics.NewDesignEvent(portalEventName, portalCount);

            progressManager.AddPortalsUsed(portalCount);
            progressManager.UpdatePerfectsInOneSession(numberOfPerfectsInOneSession);
            progressManager.AddDestroyedBlocks(numberOfBlocksDestroyed);

            portalCount = 0;
            numberOfBlocksDestroyed = 0;
            numberOfPerfectsInOneSession = 0;
            isRunning = false;

            // Listeners receive the final score before it is reset to zero.
            NotificationManager.FireEvent("OnGameOver", Score);
            Score = 0;
            // Raising the try count makes later runs skip the tutorial part in InitParts.
            PlayerPrefs.SetInt("TryCount", PlayerPrefs.GetInt("TryCount") + 1);

            sfxAudioSource.PlayOneShot(gameOverAudioClip);

            portalActivatorCollider.enabled = false;
            // The pending cooldown is stopped so it cannot end a perfect state in a later run.
            if (perfectCooldownCoroutine != null) StopCoroutine(perfectCooldownCoroutine);
            ResetPerfectState();

            lowPassFilter.enabled = true;
            // The soundtrack cutoff sweeps down to 300 Hz over one second; Play sweeps it back to
            // 22000 and disables the filter.
            DOTween.To(() => lowPassFilter.cutoffFrequency, (float t) => lowPassFilter.cutoffFrequency = t, 300, 1);
        }
        else if (coll.CompareTag("Portal"))
        {
            UsePortal(coll);
        }
    }

    void UsePortal(Component portal)
    {
        PortalAbsorb(portal);
        // The check uses the state before this portal is counted, so the portal that triggers the
        // perfect state still scores 3.
        if (IsInPerfectState)
        {
            effectsManager.SpawnScorePlus(portal.transform.position, 5);
            AddScore(5);
        }
        else
        {
            effectsManager.SpawnScorePlus(portal.transform.position, 3);
            AddScore(3);
        }
        straightUsedPortals += 1;
        // Progress is sent as a fraction, e.g. 3 of 5 gives 0.6; the count is not reset on
        // reaching the goal, so portals used during the perfect state send values above 1, such as
        // 6/5 = 1.2.
        NotificationManager.FireEvent("OnPerfectStateUpdate", (float)straightUsedPortals / numberOfPortalsToGetPerfect);
        // While the count stays at or above the goal, every further portal calls SetPerfectState
        // again, restarting the cooldown and adding to the session's perfect count.
        if (straightUsedPortals >= numberOfPortalsToGetPerfect)
        {
            SetPerfectState();
        }
        portalCount += 1;
    }

    void SetPerfectState()
    {
        print("perfect!!!");

        numberOfPerfectsInOneSession++;
        NotificationManager.FireEvent("OnPerfect", perfectCooldownDuration);
        // Restarting the timer gives the latest perfect its full duration.
        if (perfectCooldownCoroutine != null) StopCoroutine(perfectCooldownCoroutine);
        IsInPerfectState = true;
        perfectCooldownCoroutine = StartCoroutine(StartPerfectCooldownTimer());
    }

    IEnumerator StartPerfectCooldownTimer()
    {
        // WaitForSeconds runs on scaled time, so slow motion stretches the cooldown in real
        // seconds.
        yield return new WaitForSeconds(perfectCooldownDuration);
        ResetPerfectState();
    }

    void ResetPerfectState()
    {
        IsInPerfectState = false;
        straightUsedPortals = 0;

        // Completing any running opacity fades first keeps the old and new fades from fighting
        // over _Opacity.
        perfectMaterial.DOKill(true);
        normalMaterial.DOKill(true);

        perfectMaterial.DOFloat(0, "_Opacity", .5f);
        normalMaterial.DOFloat(1, "_Opacity", .5f);

        // StopEmitting lets particles already alive finish instead of vanishing.
        perfectParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        print("perfect stopped!!!");
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (!isRunning) return;

        if (col.collider.CompareTag(destroyableTagName))
        {
            // Needs a relative speed above 13.5 and at least two seconds since the last shake: a
            // hit at 10.0 shakes, one at 11.5 is ignored, one at 12.1 shakes.
            if (col.relativeVelocity.magnitude > 13.5 && Time.time - lastShakeTime > 2f)
            {
                lastShakeTime = Time.time;

                // A shake still running is completed first so the camera returns to its position
                // before the new shake starts.
                cam.DOKill(true);
                cam.DOShakePosition(0.8f, 0.3f, 10, 90, true);
                DoDistortEffect(col.contacts[0].point);

                if (isVibrationOn) UIManager.TapticVibrate(TapticPlugin.ImpactFeedback.Heavy, true);
                sfxAudioSource.PlayOneShot(droppedOnBlockSound, droppedOnBlockSoundVolume);
            }
        }
    }

    void DoDistortEffect(Vector3 pos)
    {
        towerMaterial.SetVector(vertexDistortCenterMatProp, pos);
        // The tween's getter reads t only for its start value of 0; the setter writes the material
        // radius, not t.
        float t = 0;

        towerMaterial.SetFloat(vertexDistortSizeMatProp, vertexDistortSize);

        // The radius grows from 0 to 10 over half a second, then the size property, the same one
        // cached as vertexDistortSizeMatProp, fades to 0.
        DOTween.To(() => t, (float f) => towerMaterial.SetFloat(vertexDistortRadiusMatProp, f), 10, 0.5f).SetEase(Ease.InQuad).OnComplete(() => {
            towerMaterial.DOFloat(0, "_VertexDistortSize", 0.5f);
        });
    }

    /// <summary>
    /// With fireDown the ball gets a downward speed of portalFiringSpeed, otherwise it stops; spin,
    /// rotation and scale are reset either way, which undoes the shrink from PortalAbsorb.
    /// </summary>
    void ResetBall(bool fireDown = false)
    {
        if (fireDown)
        {
            rg2D.velocity = new Vector2(0, -portalFiringSpeed);
        }
        else
        {
            rg2D.velocity = Vector2.zero;
        }
        rg2D.angularVelocity = 0;
        transform.rotation = Quaternion.identity;
        transform.localScale = initialScale;
    }

    void PortalAbsorb(Component portal)
    {
        UIManager.TapticVibrate(TapticPlugin.ImpactFeedback.Medium);

        // portal flash
        flashSprite.DOFade(0.5f, 0.25f).OnComplete(() => { flashSprite.DOFade(0, 1); }).SetEase(Ease.InExpo);

        // The portal's collider is turned off at once so the same portal cannot trigger again
        // while the ball moves into it.
        portal.GetComponent<Collider2D>().enabled = false;

        transform.DOScale(Vector3.zero, .4f).SetEase(Ease.OutCubic);

        // Base scales are read before the tweens start so the second step of each animation can
        // return to them.
        Vector3 portalLightScale = portalLightTransform.localScale;

        float portalGradientScaleY = portalGradientTransform.localScale.y;

        // portal gradient & light anim
        portalGradientTransform.DOScaleY(portalGradientScaleY * 2, .2f).SetEase(Ease.Linear).OnComplete(() =>
        {
            portalGradientTransform.DOScaleY(portalGradientScaleY, .8f).SetEase(Ease.OutExpo);
        });
        portalLightTransform.DOScale(portalLightScale * 2, .2f).SetEase(Ease.InExpo).OnComplete(() =>
        {
            portalLightTransform.DOScale(portalLightScale, .8f).SetEase(Ease.Linear);
        });

        // The ball shrinks and slides into the portal over 0.4 seconds; only when that finishes is
        // it moved to the release point and given back to physics.
        transform.DOMove(portal.transform.position, .4f).SetEase(Ease.OutCubic).OnComplete(() =>
        {
            transform.position = portalReleaseTransform.position; // teleport ball
            // The perfect visuals switch on here, after the move, when UsePortal has already set
            // the state during this portal's trigger.
            if (IsInPerfectState)
            {
                perfectMaterial.DOKill(true);
                normalMaterial.DOKill(true);

                perfectMaterial.DOFloat(1, "_Opacity", .5f);
                normalMaterial.DOFloat(0, "_Opacity", .5f);

                perfectParticleSystem.Play(true);
            }
            ResetBall(false);
            RunSlowMo();
            portal.GetComponent<PortalController>().FadePortal();
        });
    }

    void RunSlowMo()
    {
        // A slow motion still running is ended first, so its time scale is back before it is read.
        if (slowMoTween != null) slowMoTween.Kill(true);
        // Baseline the slow-motion curve blends away from and back toward.
        float initialTimeScale = Time.timeScale;

        // Tweens created from now on, this one included, run on unscaled time, so the slow motion
        // lasts portalSlowMoDuration real seconds however far the time scale drops.
        DOTween.defaultTimeScaleIndependent = true;
        // A smaller physics step during slow motion keeps motion smooth; the completion callback
        // sets it to 0.01.
        Time.fixedDeltaTime = 0.002f;

        float t = 0;

        isInSlowMotion = true;

        // z runs from 0 to 1; with initial scale 1, slowMotionTimescale 0.2 and a curve value of
        // 0.5, the time scale is 0.6, and where it ends depends on the curve's value at 1.
        DOSetter<float> setter = delegate (float z)
        {
            Time.timeScale = Mathf.Lerp(initialTimeScale, slowMotionTimescale,
                slowMotionCurve.Evaluate(z));
        };

        slowMoTween = DOTween.To(() => t, setter, 1, portalSlowMoDuration).OnComplete(() =>
        {
            Time.fixedDeltaTime = 0.01f;
            isInSlowMotion = false;

            // In the perfect state the ball is pushed downward once the slow motion is over.
            if (IsInPerfectState) rg2D.AddForce(new Vector2(0, -portalFiringSpeed), ForceMode2D.Impulse);
        });
    }

    void Play()
    {
        // Sweeps the soundtrack cutoff back up from its game-over value and then disables the
        // filter.
        DOTween.To(() => lowPassFilter.cutoffFrequency, (float t) => lowPassFilter.cutoffFrequency = t, 22000, 1).OnComplete(() =>
        {
            lowPassFilter.enabled = false;
        });

        rg2D.simulated = true;

        InitParts();
    }

    void ReStart()
    {
        // Destroy is deferred to the end of the frame, so childCount stays the same during the
        // loop and indexing by i reaches every part.
        for (int i = 0; i < towerPartsParent.childCount; i++) Destroy(towerPartsParent.GetChild(i).gameObject);
        // The ball is placed at its spawn point shifted to the camera's current height.
        transform.position = spawnPoint + new Vector3(0, cam.transform.position.y);

        rg2D.simulated = false;
        ResetBall();
        // Score was already zeroed on game over; this broadcasts that zero to listeners.
        NotificationManager.FireEvent("OnScoreChange", Score);

        portalActivatorCollider.enabled = true;
    }

    private void AddScore(int count)
    {
        Score += count;
        NotificationManager.FireEvent("OnScoreChange", Score);
    }

    /// <summary>
    /// Replaces the materials the perfect crossfade works on, rebuilds the perfect particle system
    /// under the ball, recolors the shared tower material and sets the new materials to the
    /// non-perfect opacities.
    /// </summary>
    public void ApplySkin(SkinData skin)
    {
        spriteRend.sprite = skin.sprite;
        spriteRend.sharedMaterial = skin.material;
        perfectSpriteRend.sprite = skin.perfectSprite;
        perfectSpriteRend.sharedMaterial = skin.perfectMaterial;

        normalMaterial = skin.material;
        perfectMaterial = skin.perfectMaterial;

        destructionParticleColor = skin.destructionParticleColor;
        destructionParticleSecondColor = skin.destructionParticleSecondColor;

        backgroundSpriteRend.color = skin.backgroundLightColor;
        Destroy(perfectParticleSystem.gameObject);
        perfectParticleSystem = Instantiate(skin.perfectParticle.gameObject, transform).GetComponent<ParticleSystem>();
        perfectParticleSystem.transform.localPosition = Vector3.zero;
        // The fresh particle system is stopped and cleared so it only plays when a perfect state
        // starts.
        perfectParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

        towerMaterial.SetColor("_TopGradColor", skin.towerTopColor);
        towerMaterial.SetColor("_BottomGradColor", skin.towerBottomColor);
        towerMaterial.SetColor("_TopColor", skin.topLightColor);
        towerMaterial.SetColor("_NoiseColor", skin.towerNoiseColor);
        towerMaterial.SetFloat("_NoiseIntensity", skin.towerNoiseIntensity);
        towerMaterial.SetTexture("_ColorTex", skin.colorTex);

        skin.material.SetFloat("_Opacity", 1);
        skin.perfectMaterial.SetFloat("_Opacity", 0);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0, 1, 0, 0.2f);
        // Draws a translucent box at the ball's height showing towerWidth across the tower center.
        Gizmos.DrawCube(new Vector3(0, transform.position.y, 0), new Vector3(towerWidth, 1, 1));
    }
}
