/*
 * Burns away beam reciever holders hit by fat beams. StartBeam records each newly hit holder in
 * _elems with zero elapsed time and starts a Burst coroutine for it. Burst adds frame time until
 * 0.03 seconds pass, then hides the holder and raises the level's new-beam event. ReleaseBeam
 * restarts bursts for the fat beams still present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BurningObstacleObject : BeamReciever {
    private const float BURST_TIME = 0.03f;
    public ParticleSystem burnParticles;
    public GameObject[] coloredGo;
    public GameObject fakeObject;
    private Achievement _ach;
    /// <summary>
    /// Holder to seconds burned so far; an entry lives only while its holder is burning.
    /// </summary>
    private Dictionary<BeamRecieverHolder, float> _elems = new Dictionary<BeamRecieverHolder, float>();

    public override LevelObjectTypes objectType {
        get {
            return LevelObjectTypes.BURN_OBSTACLE;
        }
    }

    protected override void PreConstructObject() {
        _ach = new Achievement("AchCloudlet", GUID);
        needShield = false;
        fakeObject.SetActive(false);
        coloredGo[(int)dependColor].SetActive(true);
    }

    public override void StartBeam(BeamObject beam) {
        // Beams that are not FAT are ignored entirely.
        if(beam.Intensity == BeamIntensity.FAT) {
            if(beam.hasTargetChanged) {
                if(!_elems.ContainsKey(beam.currentRecieverHolder)) {
                    _elems.Add(beam.currentRecieverHolder, 0f);
                }
                StartCoroutine(Burst(beam.currentRecieverHolder));

                SoundManager.PlaySound(this, "Burn", true);
                if(burnParticles != null) {
                    burnParticles.transform.position = beam.currentHitInfo.point;
                    burnParticles.enableEmission = true;
                    burnParticles.Play();
                }
            }
            // Reported on every fat beam start, not only for new targets.
            _ach.ReportToAchievementManager();
        }
    }

    public override void ReleaseBeam(BeamObject beam) {
        // Stops every running burn, then starts again those of the fat beams still here. Accumulated
        // times stay in _elems and resume on the next hit.
        StopAllCoroutines();
        foreach (BeamObject other in _recievedBeams)
            if (other.Intensity == BeamIntensity.FAT) StartCoroutine(Burst(other.currentRecieverHolder));
        // The burn sound stops only when the released beam now targets something else.
        if(beam.targetObject != this) {
            SoundManager.StopSound(this, "Burn", true);
        }
        if(burnParticles != null) {
            burnParticles.enableEmission = false;
        }
    }

    private IEnumerator Burst(BeamRecieverHolder beamHolder) {
        while(true) {
            if(_elems.ContainsKey(beamHolder)) {
                // At 60 frames per second each frame adds about 0.017, so a holder goes within
                // three frames.
                if(_elems[beamHolder] < BURST_TIME) {
                    _elems[beamHolder] += Time.deltaTime;
                } else {
                    // Removing the entry first makes any other Burst for this holder end at its
                    // next check.
                    _elems.Remove(beamHolder);
                    beamHolder.gameObject.SetActive(false);
                    SingleScript<LevelDummyHolder>.instance.GenerateNewBeamEvent();
                    yield break;
                }
                yield return null;
            } else {
                yield break;
            }
        }
    }
}
