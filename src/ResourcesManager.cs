using UnityEngine;

/// <summary>
/// Switches a world's lightmapped look, its "Dark" and "Light" presets, for the world-completion
/// sequence: dark until the sun is born, then lit.
/// </summary>
public class ResourcesManager : SingleScript<ResourcesManager>
{
    Transform _preset;

    public void SetCSLightmap(int world)
    {
        _preset = SingleScript<MainMenuManager>.instance[world].qHelper.enabledPreset;
        SetLit(false);
    }

    public void UpdateLigthmap()
    {
        SetLit(true);
    }

    void SetLit(bool lit)
    {
        _preset.Find("Dark").gameObject.SetActive(!lit);
        _preset.Find("Light").gameObject.SetActive(lit);
    }
}
