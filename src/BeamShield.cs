using UnityEngine;

/// <summary>
/// Blocker on the layer "FuckingPrismCollider" around an object that re-emits a beam: while it is
/// switched on, it stops every beam but those whose mask was switched to the shield.
/// </summary>
public class BeamShield : CustomBehaviour
{
    public void SetShield(float size)
    {
        transform.localScale = Vector3.one * size;
    }

    public void ActivateShield(bool active)
    {
        gameObject.SetActive(active);
    }
}
