using UnityEngine;

/// <summary>
/// Base of every level object: construction hooks, the activation flow and the proxies it owns.
/// Every hook is virtual with an empty default body, because subclasses override only some.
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

    public abstract LevelObjectTypes objectType { get; }

    public LevelObjectState objectState
    {
        get { return _objectState; }
    }

    /// <summary>
    /// Per-object identifier, e.g. for per-object achievement keys.
    /// </summary>
    public string GUID
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

    /// <summary>
    /// True when _renderProxy is a RenderProxy registered with SuperOptimizer.
    /// </summary>
    protected bool useBatching
    {
        get { throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level"); }
    }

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
    /// Activation was interrupted.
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

    public void StartActivation(bool state)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    protected void ActivationCompleteEventWrapper()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    protected void DeactivationCompleteEventWrapper()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    protected void ActivateHandler()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    protected void DeactivateHandler()
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    protected void DeactivateControlHandler(ControlType controlType)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }
}
