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

    /// <summary>
    /// Only a FIXABLE button fixes its target; the others follow the beam.
    /// </summary>
    public void SetType(ActionType actionType)
    {
        _isUnfixable = actionType != ActionType.FIXABLE;
    }
}
