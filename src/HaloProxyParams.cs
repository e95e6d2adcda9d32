/*
 * Serializable settings with one field, fullSize; the level sets 300 for the bud.
 */
using System;

[Serializable]
public class HaloProxyParams
{
    public float fullSize;
}
