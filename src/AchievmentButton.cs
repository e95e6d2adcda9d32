/*
 * Sets up one tile of the achievements grid from an AchievementDescription and, when tapped, opens
 * the achievement popup with a string dictionary built here. The keys Name, Earned, Progress and
 * Required are the ones AchievmentPopup.ParseArgs reads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AchievmentButton : GolButton
{
    /// <summary>
    /// Dictionary.Add throws on a repeated key, so a second Configure on the same button throws.
    /// </summary>
    private Dictionary<String, String> _args = new Dictionary<String, String>();
    public void Configure(AchievementDescription desc)
    {
        if (desc.isDone)
        {
            GameObject _achIco = transform.Find("achievement_icon").gameObject;
            _achIco.SetActive(true);

            // Earned tiles get a fresh material showing the texture loaded from Textures/Ach/ plus
            // the achievement name.
            _achIco.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
            _achIco.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", Resources.Load("Textures/Ach/" + desc.name) as Texture);


            _args.Add("Earned","Earned");

        }
        else
        {
            transform.Find("achievement_icon_?").gameObject.SetActive(true);
            _args.Add("Required", desc.required.ToString());
            _args.Add("Progress", desc.progress.ToString());

        }
        
        _args.Add("Name", desc.name);


        target = gameObject;
        invokeOnUp = "OnSelect";


    }
    private void OnSelect()
    {
        if (!SingleScript<InputManager>.instance.guiMoved)
            NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.ACHIEVMENT,_args);
    }
}
