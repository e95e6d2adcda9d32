/*
 * Merges two beams into one output. A beam hitting the inputSurface1 collider fills the first slot
 * and one hitting inputSurface2 the second, each slot keeping only its first beam. With both
 * filled, the glow grows over a quarter second; once full it raises the level's new-beam event,
 * and the next StartBeam or ProcessBeam with both slots filled creates the output beam at
 * outputSurface. Releasing either slotted beam destroys the output, and the glow shrinks once no
 * remaining beam has a reflection.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class CollectorController : BeamReciever
{
    private const float EGG_SHIELD_SIZE = 40f;
    private const float GLOW_SCALE_TIME = 0.25f;
    public Transform glow;
    public bool coloredEggs;
    public BeamColor firstEggColour;
    public BeamColor secondEggColour;
    public BeamType beamType;
    public BeamColor beamColor;
    public Transform firstEggPos;
    public Transform secondEggPos;
    public GameObject[] firstColors;
    public GameObject[] secondColors;
    public GameObject[] firstEdging;
    public GameObject[] secondEdging;
    public TextureMover uvMuver;
    public Transform inputSurface1;
    public Transform inputSurface2;
    public Transform outputSurface;
    private BeamObject _inputBeam1;
    private BeamObject _inputBeam2;
    private BeamObject _finalBeam;
    private bool _isGrownUp;

    public override LevelObjectTypes objectType
    {
        get { return LevelObjectTypes.COLLECTOR; }
    }

    protected override void PreConstructObject()
    {
        firstColors[(int)firstEggColour].SetActive(true);
        secondColors[(int)secondEggColour].SetActive(true);
    }

    protected override void PostConstructObject()
    {
        // Counts as activated from the start, without waiting for beams.
        _objectState = LevelObjectState.ACTIVATED;
        if (coloredEggs)
        {
            CreateShield(firstEggColour, firstEggPos.position, EGG_SHIELD_SIZE);
            CreateShield(secondEggColour, secondEggPos.position, EGG_SHIELD_SIZE);
        }
    }

    private void CheckEnteredBeam(BeamObject beam)
    {
        // Inputs are told apart only by collider object name; other colliders fill no slot.
        if (beam.currentHitInfo.collider.gameObject.name == "inputSurface1")
        {
            if (_inputBeam1 == null)
            {
				_inputBeam1 = beam;
				firstEdging [(int)firstEggColour].SetActive (true);
				SoundManager.PlaySound ("CollEgg");
            }
        }
        else
        {
            if (beam.currentHitInfo.collider.gameObject.name == "inputSurface2")
            {
                if (_inputBeam2 == null)
                {
                    _inputBeam2 = beam;
					secondEdging [(int)secondEggColour].SetActive (true);
					SoundManager.PlaySound ("CollEgg");
                }
            }
        }
    }

    public override void StartBeam(BeamObject beam)
    {
        CheckEnteredBeam(beam);
        // Only one output exists; further starts while it is present do nothing.
        if (_inputBeam1 != null && _inputBeam2 != null && _finalBeam == null)
        {
            if (_isGrownUp) AddReflection();
            else SwitchOnGlow();
        }
    }

    public override void ProcessBeam(BeamObject beam)
    {
        CheckEnteredBeam(beam);
        if (_inputBeam1 != null && _inputBeam2 != null)
        {
            if (_finalBeam == null)
            {
                if (_isGrownUp) AddReflection();
                else SwitchOnGlow();
            }
            else if (beam == _inputBeam1 || beam == _inputBeam2)
            {
                // Only the two slotted beams move the output; other beams' updates are ignored.
                UpdateReflection();
            }
        }
    }

    public override void ReleaseBeam(BeamObject beam)
    {
        RemoveReflection(beam);
        SwitchOffGlow();
    }

    private void AddReflection()
    {
        ActivationCompleteEventWrapper();
        BeamRayBornActivate();
        // FAT only if both inputs are FAT, e.g. FAT plus NORMAL gives NORMAL.
        var intensity = _inputBeam1.Intensity == BeamIntensity.FAT && _inputBeam2.Intensity == BeamIntensity.FAT ? BeamIntensity.FAT : BeamIntensity.NORMAL;
        // CLASSIC outputs take the configured colour; other types are created by type alone.
        if (beamType == BeamType.CLASSIC) _finalBeam = BeamObject.CreateBeam(intensity, beamColor, this);
        else _finalBeam = BeamObject.CreateBeam(beamType, this);
        UpdateReflection();
    }

    private void UpdateReflection()
    {
        // Starts above outputSurface at a fixed height of 30, pointing horizontally away from the
        // collector's centre.
        _finalBeam.SetOrigin(new Vector3(outputSurface.position.x, 30f, outputSurface.position.z));
        Vector3 dir = outputSurface.position - transform.position;
        dir.y = 0;
        _finalBeam.SetDirection(dir);
        _finalBeam.Act();
    }

    private void RemoveReflection(BeamObject beam)
    {
        bool proceed = false;
        // A beam holding no slot leaves the output untouched.
        if (beam == _inputBeam1)
        {
            _inputBeam1 = null;
			firstEdging [(int)firstEggColour].SetActive (false);
            proceed = true;
        }
        else
        {
            if (beam == _inputBeam2)
            {
                _inputBeam2 = null;
				secondEdging [(int)secondEggColour].SetActive (false);
                proceed = true;
            }
        }

        if (proceed && _finalBeam != null)
        {
            _finalBeam.DestroySelf();
            _finalBeam = null;
        }
    }

    private void BeamRayBornActivate()
    {
        uvMuver.Move();
        SoundManager.PlaySound(this, "CollShot");
    }

    private void SwitchOffGlow()
    {
        // The glow stays while any remaining beam still has a reflection.
        if (_recievedBeams.Count == 0 || _recievedBeams.All(x => x.reflection == null))
        {
            StopAllCoroutines();
            StartCoroutine(ScaleGlow(false));
        }
    }

    private void SwitchOnGlow()
    {
        StopAllCoroutines();
        StartCoroutine(ScaleGlow(true));
    }

    private IEnumerator ScaleGlow(bool up)
    {
        // Any rescale clears readiness, so output creation waits until the glow is full again.
        _isGrownUp = false;
        // Continues from the current scale, so reversing mid-way resumes there, e.g. growing from
        // 0.5 takes about 0.125 seconds.
        float curScale = glow.transform.localScale.x;
        while (true)
        {
            if (up
                && curScale < 1f)
            {
                // 4 per second, i.e. GLOW_SCALE_TIME from 0 to 1.
                curScale += (1f / GLOW_SCALE_TIME) * Time.deltaTime;
            }
            else
            {
                if (!up
                    && curScale > 0f)
                {
                    curScale -= (1f / GLOW_SCALE_TIME) * Time.deltaTime;
                }
            }
            if (up && curScale >= 1f)
            {
                glow.localScale = Vector3.one;
                _isGrownUp = up;
                SingleScript<LevelDummyHolder>.instance.GenerateNewBeamEvent();
                yield break;
            }
            if (!up && curScale <= 0f)
            {
                // Fully shrunk; z stays 1 as in every other step.
                glow.localScale = new Vector3(0f, 0f, 1f);
                yield break;
            }
            glow.localScale = new Vector3(curScale, curScale, 1f);
            yield return null;
        }
    }
}
