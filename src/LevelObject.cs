using UnityEngine;

/// <summary>
/// Base of every level object: construction hooks, the activation flow and the proxies it owns.
/// Every hook is virtual with an empty default body, because subclasses override only some.
/// Awake builds the object (PreConstructObject, shield and proxies, PostConstructObject); Start,
/// which runs once every object of the level has awoken, calls LateConstructObject.
/// </summary>
public abstract class LevelObject : CustomBehaviour
{
    protected LevelObjectState _objectState;
    protected HaloProxy _haloProxy;
    protected RenderProxy _renderProxy;
    /// <summary>
    /// May be null: not every object is controllable.
    /// </summary>
    protected ControlProxy _controlProxy;
    /// <summary>
    /// When set, the object's meshes tagged BatchItem go to SuperOptimizer through _renderProxy.
    /// </summary>
    public bool useBatching;

    private string _guid;
    /// <summary>
    /// True from the start of an activation until it is broken.
    /// </summary>
    private bool _isLit;

    public abstract LevelObjectTypes objectType { get; }

    public LevelObjectState objectState
    {
        get { return _objectState; }
    }

    /// <summary>
    /// Per-object identifier, the same on every launch: the level, the object's name and its
    /// starting position.
    /// </summary>
    public string GUID
    {
        get { return _guid; }
    }

    private void Awake()
    {
        _guid = ValuesConverter.LevelName(PlayerProfile.currentLevel) + "_" + name + transform.position;
        PreConstructObject();
        ConstructShield();
        _haloProxy = GetComponent<HaloProxy>() ?? gameObject.AddComponent<HaloProxy>();
        _controlProxy = GetComponent<ControlProxy>();
        if (useBatching) _renderProxy = gameObject.AddComponent<RenderProxy>();
        // Gestalts follow their own halo (ConstructionObject subscribes the handlers itself).
        if (!(this is IGestalt)) _haloProxy.Activate_Event += ActivateHandler;
        if (_controlProxy != null) _controlProxy.DeactivateControl_Event += DeactivateControlHandler;
        PostConstructObject();
    }

    private void Start()
    {
        LateConstructObject();
    }

    private void OnDestroy()
    {
        ClearOnDestroy();
    }

    internal virtual void ConstructShield() { }

    /// <summary>
    /// Runs first, before the base reads its settings.
    /// </summary>
    protected virtual void PreConstructObject() { }

    /// <summary>
    /// Runs once _haloProxy, _controlProxy and _renderProxy are assigned.
    /// </summary>
    protected virtual void PostConstructObject() { }

    /// <summary>
    /// Runs after every level object has finished PostConstructObject.
    /// </summary>
    protected virtual void LateConstructObject() { }

    protected virtual void ClearOnDestroy() { }

    /// <summary>
    /// Activation has begun; the state is still INACTIVE on the first activation.
    /// </summary>
    protected virtual void OnStartActivation() { }

    /// <summary>
    /// Activation was broken: it had not completed, or the object was lit and its beams left.
    /// </summary>
    protected virtual void OnBreakActivation() { }

    /// <summary>
    /// Fires once, on the first completed activation.
    /// </summary>
    public virtual void OnActivateFirst() { }

    /// <summary>
    /// Fires on every completed activation.
    /// </summary>
    public virtual void OnActivate() { }

    public virtual void OnLevelCompleteCallback() { }

    /// <summary>
    /// true starts the activation: the halo grows, and the activation completes when it is full.
    /// false breaks it: the halo fades. A repeated call does nothing.
    /// </summary>
    public void StartActivation(bool state)
    {
        if (state == _isLit) return;
        _isLit = state;
        if (state)
        {
            OnStartActivation();
            _haloProxy.GlowUp();
        }
        else
        {
            OnBreakActivation();
            _haloProxy.GlowDown();
        }
    }

    /// <summary>
    /// Completes the activation: the first one makes the object ACTIVATED. The beams are traced
    /// again, so that the object can pass them on.
    /// </summary>
    protected void ActivationCompleteEventWrapper()
    {
        bool isFirst = _objectState == LevelObjectState.INACTIVE;
        _objectState = LevelObjectState.ACTIVATED;
        if (isFirst) OnActivateFirst();
        OnActivate();
        SingleScript<LevelDummyHolder>.instance.GenerateNewBeamEvent();
    }

    /// <summary>
    /// The glow has faded: the object goes back to the batcher.
    /// </summary>
    protected void DeactivationCompleteEventWrapper()
    {
        if (useBatching) _renderProxy.PushToBatcher();
    }

    /// <summary>
    /// The halo is full: a running activation completes.
    /// </summary>
    protected void ActivateHandler()
    {
        if (_isLit) ActivationCompleteEventWrapper();
    }

    /// <summary>
    /// The halo has faded: a broken activation is over.
    /// </summary>
    protected void DeactivateHandler()
    {
        if (!_isLit) DeactivationCompleteEventWrapper();
    }

    /// <summary>
    /// The player let the object go: it goes back to the batcher.
    /// </summary>
    protected void DeactivateControlHandler(ControlType controlType)
    {
        if (useBatching) _renderProxy.PushToBatcher();
    }
}
