using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The glow around a level object: a halo quad of its own at the object's position, which grows
/// to its full size and fades back to nothing over GLOW_TIME.
/// </summary>
public class HaloProxy : CustomBehaviour
{
    private const float GLOW_TIME = 1.2f;

    public HaloProxyParams haloParams = new HaloProxyParams { fullSize = 200f };

    private RectangularRenderNode _halo;
    private float _size;

    /// <summary>
    /// The glow-up has completed.
    /// </summary>
    public event Action Activate_Event;
    /// <summary>
    /// The glow-down has completed.
    /// </summary>
    public event Action Deactivate_Event;

    private void Awake()
    {
        _halo = new RectangularRenderNode(transform.position);
        _halo.SetDirection(transform.forward);
        _halo.SetSize(0f);
    }

    /// <summary>
    /// Grows from the current size to the full one; a glow-down under way is dropped.
    /// </summary>
    public void GlowUp()
    {
        StopAllCoroutines();
        StartCoroutine(Glow(true));
    }

    public void GlowDown()
    {
        StopAllCoroutines();
        StartCoroutine(Glow(false));
    }

    /// <summary>
    /// Takes effect on the next glow.
    /// </summary>
    public void UpdateParams(HaloProxyParams haloParams)
    {
        this.haloParams = haloParams;
    }

    public void UpdatePosition()
    {
        _halo.SetPosition(transform.position);
        _halo.SetDirection(transform.forward);
    }

    public void UpdatePosition(Vector3 position)
    {
        _halo.SetPosition(position);
    }

    private IEnumerator Glow(bool up)
    {
        float from = _size;
        float to = up ? haloParams.fullSize : 0f;
        for (float time = 0f; time < GLOW_TIME; time += Time.deltaTime)
        {
            SetSize(Mathf.Lerp(from, to, time / GLOW_TIME));
            yield return null;
        }
        SetSize(to);
        Action done = up ? Activate_Event : Deactivate_Event;
        if (done != null) done();
    }

    private void SetSize(float size)
    {
        _size = size;
        _halo.SetSize(size);
    }
}
