/*
 * Treats a rotatable group of level objects as one beam receiver. Once first activated, it
 * activates its control and every nested level object. While the control is active, touch moves
 * make the artificial halos and halo proxies follow the children. Activation and its break play or
 * reverse the opening animation and start or stop the sounds.
 */
using System.Linq;
using UnityEngine;

public class ConstructionObject : BeamReciever, IGestalt {
    private readonly float MIN_HALO_SIZE;
    private readonly float MAX_HALO_SIZE = 200f;

    public AnimationProxy anim;
    public GameObject[] models;

    private Transform[] _children;
    private RenderProxy[] _renders;
    private HaloProxy[] _haloProxies;
    private LevelObject[] _levelObjects;
    private RectangularRenderNode[] _artifHalos;

    public override LevelObjectTypes objectType {
        get { return LevelObjectTypes.CONSTRUCTION; }
    }

    protected override void PostConstructObject() {
        _haloProxy.Activate_Event += ActivateHandler;
        _haloProxy.Deactivate_Event += DeactivateHandler;
        _controlProxy.ActivateControl_Event += SelectHandler;
        _controlProxy.DeactivateControl_Event += DeselectHandler;
        // Touch moves on the control drive HalosUpdate, so the halos track the group as it turns.
        _controlProxy.TouchMoved_Event += HalosUpdate;
    }

    protected override void LateConstructObject() {
        // Only top-level children tagged LevelObject get an artificial halo, paired with _children
        // by index; the other arrays come from the control's rotateTarget.
        _children = transform.GetTopChildren().Where(obj => obj.tag == "LevelObject").ToArray();
        _renders = _controlProxy.rotateTarget.GetComponentsInChildren<RenderProxy>();
        _haloProxies = _controlProxy.rotateTarget.GetComponentsInChildren<HaloProxy>();
        _levelObjects = _controlProxy.rotateTarget.GetComponentsInChildren<LevelObject>();

        _artifHalos = new RectangularRenderNode[_children.Length];
        for (int i = 0; i < _artifHalos.Length; i++) {
            _artifHalos[i] = new RectangularRenderNode(_children[i].position);
            _artifHalos[i].SetSize(MIN_HALO_SIZE);
            _artifHalos[i].SetDirection(_children[i].forward);
        }
    }

    public override void OnActivateFirst() {
        _controlProxy.activateByParent();
        // Each nested object's BeamRecieverHolder components are pointed at it before it starts
        // activating; if it is not a BeamReciever, the as cast sets them to null.
        foreach (var l in _levelObjects) {
            var holders = l.GetComponentsInChildren<BeamRecieverHolder>();
            foreach (var bh in holders) {
                bh.reciever = l as BeamReciever;
            }
            l.StartActivation(true);
        }
        // Key is "Ach" plus the enum name, e.g. AchCONSTRUCTION.
        SingleScript<AchManager>.instance.UpdateAchievement("Ach" + objectType);
    }

    protected override void OnStartActivation() {
        AnimPlay();
        PlaySound();
    }

    protected override void OnBreakActivation() {
        AnimReversePlay();
        StopSound();
    }

    private void HalosUpdate(iPhoneTouch t) {
        // Positions are reread from the children on each touch move; nothing happens while the
        // control is inactive.
        if (_controlProxy.isControlActive) {
            for (int i = 0; i < _artifHalos.Length; i++) {
                _artifHalos[i].SetPosition(_children[i].position);
            }
            for (int i = 0; i < _haloProxies.Length; i++) {
                _haloProxies[i].UpdatePosition();
            }
        }
    }

    private void SelectHandler(ControlType controlType) {
    }

    private void DeselectHandler(ControlType controlType) {
    }

    // Управление анимациями
    void AnimPlay() {
        // Both animation helpers and both sound helpers act only in the ACTIVATED state.
        if (_objectState == LevelObjectState.ACTIVATED) {
            anim.playClip("activation");
        }
    }
    void AnimReversePlay() {
        if (_objectState == LevelObjectState.ACTIVATED) {
            anim.playClip("activation", AnimPlayMode.REVERSE);
        }
    }

    // Звуки
    void PlaySound() {
        if (_objectState == LevelObjectState.ACTIVATED) {
            SoundManager.PlaySound(this, "ObjLightUp");
            SoundManager.PlaySound(this, "ConstrOpen");
        }
    }

    void StopSound() {
        if (_objectState == LevelObjectState.ACTIVATED) {
            SoundManager.StopSound(this, "ObjLightUp");
            SoundManager.StopSound(this, "ConstrOpen");
        }
    }
}
