/*
 * Runs the level's goal bud: beams open it, and a tap once it is activated finishes the level.
 * Starting or breaking activation plays the opening clips, or only the glow clip once activated,
 * forwards or in reverse, and star-count changes toggle its three star markers. OnTouch, accepted
 * once and only when not blocked, disables input and GUI, fades in a second background, sizes the
 * halo by collected stars and flies each star along a curve into its slot, each flight launching
 * the next midway. After the last star lands, or after the fade when there are none, the win popup
 * appears and stars are splashed in turn.
 */
using System;
using System.Collections;
using UnityEngine;

public class BudObject : BeamReciever
{
    /// <summary>
    /// Peak star flight speed per second, as a multiple of the first leg's length.
    /// </summary>
    private const float SPEED_FACTOR = 1.5f;
    /// <summary>
    /// Divisor for the slowest mid-flight speed, one third of the peak.
    /// </summary>
    private const float MIN_SPEED_FACTOR = 3f;
    public const float BEZIER_FACTOR = 0.5f;
    public const float FIN_SCALE = 0.55f;
    /// <summary>
    /// Final yaw in degrees for each of the three star slots; a flying star turns from 0 to its
    /// entry.
    /// </summary>
    public static readonly float[] FIN_STAR_ROT = new float[] { 180f, 300f, -300f };
    private const float ACCELERATION = 1f;
    public HaloProxyParams finalParams;
    public AnimationProxy animModel;
    public AnimationProxy animModelGlow;
    public ParticleSystem parts;
    public Transform[] starPlaces;
    public GameObject[] budStars;
    public ParticleSystem[] waveParts;
    private GameObject _skipHelper;
    private WinPopup _finalPopup;
    private bool _canRotate;
    private float _curSpeed;
    private bool _isRotating;
    private bool _isHastig = false;
    private bool _isStoping = false;
    /// <summary>
    /// Cleared by the first accepted tap so the finishing sequence runs once.
    /// </summary>
    private bool _isTapped = true;

    public override LevelObjectTypes objectType
    {
        get { return LevelObjectTypes.BUD; }
    }
    public event Action TapEvent;

    protected override void PostConstructObject()
    {
        StarsManager.StarCountChanged_Event += StarCountChangedHandler;
        SingleScript<LevelDummyHolder>.instance.skipHelper.GetComponent<GolButton>().target = gameObject;
    }

    protected override void LateConstructObject()
    {
        Color32[,] cols = new Color32[,]
        {
            {  new Color32(62, 255, 0, 125) , new Color32(255, 0, 0, 125) , new Color32(19, 0, 255, 150) , Color.cyan , Color.magenta , Color.yellow },
            {  new Color32(167, 255, 0, 183) , new Color32(62, 132, 0, 183) , new Color32(0, 76, 255, 183) , Color.cyan , Color.magenta , Color.yellow }
        };
        for (int i = 0; i < waveParts.Length; i++)
        {
            // Row i picks the wave system and the column the current level's world key; the table
            // is 2 by 6, so a third wave system or a key outside 0..5 throws
            // IndexOutOfRangeException.
            waveParts[i].startColor = cols[i, PlayerProfile.currentLevel.Key];
        }
    }

    protected override void ClearOnDestroy()
    {
        StarsManager.StarCountChanged_Event -= StarCountChangedHandler;
    }

    protected override void OnStartActivation()
    {
        Play();
        PlaySound();
    }

    protected override void OnBreakActivation()
    {
        ReversePlay();
        StopSound();
    }

    public override void OnActivateFirst()
    {
        if (parts) parts.Play();
        animModelGlow.playClip("grow");
        // Shows as many of the three markers as stars collected, e.g. 2 stars hides the third.
        for (int i = 0; i < 3; i++)
        {
            budStars[i].SetActive(i < StarsManager.StarsCount);
        }
        SoundManager.PlaySound(this, "BudBzz", true);
    }

    private void Play()
    {
        if (_objectState == LevelObjectState.INACTIVE)
        {
            animModel.playClip("activate");
            animModelGlow.playClip("born");
        }
        else
        {
            animModelGlow.playClip("grow");
        }
    }

    private void ReversePlay()
    {
        // Mirrors Play, so a broken beam rewinds whichever clips Play started.
        if (_objectState == LevelObjectState.INACTIVE)
        {
            animModel.playClip("activate", AnimPlayMode.REVERSE);
            animModelGlow.playClip("born", AnimPlayMode.REVERSE);
        }
        else
        {
            animModelGlow.playClip("grow", AnimPlayMode.REVERSE);
        }
    }

    private void PlaySound()
    {
        // Inactive buds play the one-shot opening sound; states after INACTIVE, by enum order,
        // loop the buzz.
        if (objectState == LevelObjectState.INACTIVE)
        {
            SoundManager.PlaySound(this, "BudOpen");
        }
        else if (objectState > LevelObjectState.INACTIVE)
        {
            SoundManager.PlaySound(this, "BudBzz", true);
        }
    }

    private void StopSound()
    {
        if (objectState == LevelObjectState.INACTIVE)
        {
            SoundManager.StopSound(this, "BudOpen", true);
        }
        else if (objectState > LevelObjectState.INACTIVE)
        {
            SoundManager.StopSound(this, "BudBzz", true);
        }
    }

    public void OnTouch()
    {
        // Subscribers hear every touch, even one the finish check below refuses.
        if (TapEvent != null) TapEvent();

        // Needs an activated bud, no BlockFinish in force and no earlier accepted tap.
        if (objectState == LevelObjectState.ACTIVATED && !isFinishBlocked && _isTapped)
        {
            _isTapped = false;
            SingleScript<GameManager>.instance.OnComplete();
            StarsManager.DepricateSet();
            if (useBatching) _renderProxy.RemoveFromBatcher();
            animModel.playClip("final");
            SoundManager.StopSound(this, "BudBzz");
            SingleScript<Player>.instance.PlayClip(2);
            if (FireflyManager.firefly)
            {
                FireflyManager.firefly.Disable();
            }
            SingleScript<InputManager>.instance.SetEnable(false);
            SingleScript<GameGUI>.instance.gameObject.SetActive(false);
            SingleScript<LevelDummyHolder>.instance.skipHelper.SetActive(true);
			// The world's last level awards the world achievement for that world key.
			if(PlayerProfile.currentLevel.Value == GameConstants.LEVELS_COUNT_ON_WORLD - 1)
				SingleScript<AchManager>.instance.AchievementDone("AchWorldCompleted" + PlayerProfile.currentLevel.Key);
            
            WaveSplash();
            // With no stars nothing flies, and SecondBack shows the popup after its fade.
            if (StarsManager.StarsCount > 0) StartCoroutine(BezierMove(0));
        }
    }

    private void WaveSplash()
    {
        this.StartCoroutine(this.SecondBack(2f));
        waveParts[0].Play();
        // Halo size scales with stars out of three: 3 keeps fullSize, 1 gives a third, 0 gives
        // zero; the multiply changes finalParams itself, and _isTapped keeps it to one call.
        finalParams.fullSize *= StarsManager.StarsCount / 3f;
        _haloProxy.UpdateParams(finalParams);
        _haloProxy.GlowUp();
    }

    private void StarCountChangedHandler(int curCount)
    {
        // Markers keep the OnActivateFirst setting until the bud leaves the inactive state.
        if (objectState != LevelObjectState.INACTIVE)
        {
            for (int i = 0; i < 3; i++)
            {
                budStars[i].SetActive(i < curCount);
            }
        }
    }

    private void SkipEffects()
    {
        if (!SingleScript<GameManager>.instance.isUnloading)
        {
            ShowPopup();
            // With stars, StarsEffect drives the popup's splashes; with none the popup splashes on
            // its own.
            if (StarsManager.StarsCount == 0) _finalPopup.Splash();
        }
    }

    private void ShowPopup()
    {
        SingleScript<LevelDummyHolder>.instance.skipHelper.SetActive(false);
        _finalPopup = (WinPopup)NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.WIN);
    }

    public bool isFinishBlocked { get; private set; }

    public void BlockFinish()
    {
        isFinishBlocked = true;
    }

    public void UnblockFinish()
    {
        isFinishBlocked = false;
    }

    /// <summary>
    /// Flies star index to starPlaces[index] on a quadratic Bézier curve by de Casteljau steps: one
    /// point runs from the start to a help point, a second from the help point to the slot at the
    /// same fraction, and the star sits at that fraction between them.
    /// </summary>
    private IEnumerator BezierMove(int index)
    {
        StarController star = StarsManager.GetStar(index);
        star.animModel.stopPlaying();
        star.PlayTracerParticles(true);
        star.PlayFlySound();

        Vector3 startPos = star.transform.position;

        //making a tricky first bezier path point;
        Vector3 mainDir = (starPlaces[index].position - startPos);
        float dist = mainDir.magnitude;
        mainDir = mainDir.normalized;

        Vector3 centerDir = Vector3.zero - startPos;
        // The help point lies halfway along the straight line and as far again sideways, e.g. dist
        // 10 gives 5 along and 5 across.
        Vector3 helpPoint = startPos + mainDir * dist * BEZIER_FACTOR;
        // The cross product's sign picks the side toward the world origin, so the curve bows
        // toward it.
        if (Vector3.Cross(mainDir, centerDir).y > 0)
            helpPoint += Vector3.Cross(mainDir, -Vector3.up).normalized * dist * BEZIER_FACTOR;
        else
            helpPoint += Vector3.Cross(mainDir, Vector3.up).normalized * dist * BEZIER_FACTOR;

        //preparing for bezier path;
        Vector3 firstDir = (helpPoint - startPos);
        float firstDist = firstDir.magnitude;
        firstDir = firstDir.normalized;

        Vector3 secondDir = (starPlaces[index].position - helpPoint);
        float secondDist = secondDir.magnitude;
        secondDir = secondDir.normalized;

        Vector3 firstPos = startPos;
        Vector3 secondPos = helpPoint;

        float maxStarSpeed = firstDist * SPEED_FACTOR;
        float minStarSpeed = maxStarSpeed / MIN_SPEED_FACTOR;
        float curSpeed = maxStarSpeed;

        yield return null;

        bool started = false;

        while (true)
        {
            firstPos += firstDir * curSpeed * Time.deltaTime;
            // factor is the fraction of the first leg covered; it can pass 1, as the loop ends
            // only once the star is farther from the start than the slot.
            float factor = (firstPos - startPos).magnitude / firstDist;
            secondPos = helpPoint + secondDir * (secondDist * factor);

            // Speed falls linearly from the peak at factor 0 to a third of it at 0.5, then climbs
            // back to the peak at 1; e.g. factor 0.25 gives two thirds.
            if (factor < BEZIER_FACTOR)
                curSpeed = maxStarSpeed - (maxStarSpeed - minStarSpeed) * (factor * 2);
            else
                curSpeed = minStarSpeed + (maxStarSpeed - minStarSpeed) * (factor - BEZIER_FACTOR) * 2;

            // The next star launches once this one passes half its first leg; started keeps it to
            // one launch.
            if (index < StarsManager.StarsCount - 1 && factor > 0.5f && !started)
            {
                started = true;
                StartCoroutine(BezierMove(index + 1));
            }

            Vector3 curveDir = secondPos - firstPos;
            float curveDist = curveDir.magnitude;
            curveDir = curveDir.normalized;

            // Scale shrinks linearly from 1 toward FIN_SCALE, e.g. 0.775 at factor 0.5.
            float scaleDif = (1 - FIN_SCALE) * factor;
            star.transform.position = firstPos + curveDir * (curveDist * factor);
            star.haloProxy.UpdatePosition(star.transform.position);
            star.transform.rotation = Quaternion.Euler(0, FIN_STAR_ROT[index] * factor, 0);
            star.transform.localScale = Vector3.one * (1f - scaleDif);

            // Snaps the star exactly onto its slot, dropping the last frame's overshoot.
            if ((star.transform.position - startPos).magnitude > dist)
            {
                star.animModel.playClip("active");
                star.transform.position = starPlaces[index].position;
                star.haloProxy.UpdatePosition(star.transform.position);
                star.transform.rotation = Quaternion.Euler(0, FIN_STAR_ROT[index], 0);
                star.transform.localScale = Vector3.one * FIN_SCALE;
                star.PlayTracerParticles(false);
                star.PlayInstSound();
                break;
            }

            yield return null;

        }

        // The last star's landing shows the popup unless already shown or unloading, then starts
        // the splashes.
        if (index == StarsManager.StarsCount - 1)
        {
            if (_finalPopup == null && !SingleScript<GameManager>.instance.isUnloading) ShowPopup();
            if (StarsManager.StarsCount > 0) StartCoroutine(StarsEffect(0));
        }

    }

    private IEnumerator StarsEffect(int starIndex)
    {
        yield return new WaitForSeconds(0.5f);
        // A missing or fading popup skips this splash, but the chain still runs to the last star.
        if (_finalPopup != null && !_finalPopup.isInFade)
        {
            StarController star = StarsManager.GetStar(starIndex);
            Vector3 currentScale = star.gameObject.transform.localScale;
            // 1.3 times the landed scale, e.g. FIN_SCALE 0.55 becomes 0.715.
            star.gameObject.transform.localScale = new Vector3(currentScale.x * 1.3f, currentScale.y * 1.3f, currentScale.z * 1.3f);
            star.placeParticles.Play();
            star.animModel.stopPlaying();
            _finalPopup.SplashStar(starIndex);
        }

        if (starIndex < StarsManager.StarsCount - 1)
        {
            StartCoroutine(StarsEffect(starIndex + 1));
        }
    }

    /// <summary>
    /// Fades the back2 material's alpha from 0 to 1 over durTime, e.g. 0.5 after 1 second of 2.
    /// </summary>
    private IEnumerator SecondBack(float durTime)
    {
        SingleScript<LevelDummyHolder>.instance.BackgroundPlane2.gameObject.SetActive(true);
        float curTime = 0f;
        while (true)
        {
            curTime += Time.deltaTime;
            if (curTime < durTime)
            {
                float factor = curTime / durTime;
                SingleScript<LevelDummyHolder>.instance.back2.material.SetColor("_Color", new Color(1f, 1f, 1f, factor));
                yield return null;
            }
            else
            {
                SingleScript<LevelDummyHolder>.instance.back2.material.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
                // With no stars BezierMove never runs, so the popup is shown here instead.
                if (StarsManager.StarsCount == 0 && _finalPopup == null && !SingleScript<GameManager>.instance.isUnloading)
                {
                    ShowPopup();
                    _finalPopup.Splash();
                }
                yield break;
            }
        }
    }
}
