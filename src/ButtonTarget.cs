using UnityEngine;

/// <summary>
/// Level object that a ButtonObject drives.
/// </summary>
public abstract class ButtonTarget : LevelObject
{
    /// <summary>
    /// Optional anchor for the link line of non-FIXABLE buttons.
    /// </summary>
    public Transform lineEndPoint;
    public float speed;
    protected bool _isUnfixable;

    public abstract void Activate(bool state, ButtonObject activator);

    public virtual void GlowUp() { }

    public void SetType(ActionType actionType)
    {
        throw new System.NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }
}
