/*
 * Fills the single-achievement popup from the dictionary AchievmentButton sends. The Name key
 * picks the localized title and description, and the Earned key chooses the real icon over the
 * question-mark one. Unearned cumulative achievements get a progress line. Each time arguments are
 * parsed, the share buttons and share text are destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievmentPopup : PopupBase 
{
    public TextMesh achievmentTitle;
    public TextMesh achievmentDesc;
    public TextMesh progressText;
    public TextMesh shareText;
    public GameObject achievmentIcon;
    public MeshRenderer mRenderer;

    public GameObject facebookButton;
    public GameObject twitterButton;


    public GameObject levelsButton;

    private string _achievmentId;

    public override void ParseArgs(Dictionary<string, string> args)
    {
        _achievmentId = args["Name"];

        achievmentTitle.text = LocaleManager.GetText(_achievmentId + ".title");
        achievmentDesc.text = LocaleManager.GetText(_achievmentId + ".desc");

        if (args.ContainsKey("Earned"))
        {
            achievmentIcon.transform.Find("achievement_icon").gameObject.SetActive(true);
            mRenderer.sharedMaterial = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
            mRenderer.sharedMaterial.SetTexture("_MainTex", Resources.Load("Textures/Ach/" + _achievmentId) as Texture);
            progressText.text = string.Empty;
        }
        else
        {
            if (_achievmentId == "AchMegaScore")
            {
                levelsButton.SetActive(true);
            }
            achievmentIcon.transform.Find("achievement_icon_?").gameObject.SetActive(true);
            // Progress and Required are read only here, so a dictionary without Earned must carry
            // both for cumulative achievements. With Progress 3 and Required 10, the line reads
            // the localized Progress word followed by ": 3/10".
            if (SingleScript<AchManager>.instance.IsAchievementCum(_achievmentId))
            {
                progressText.text = LocaleManager.GetText("Progress") + ": " + args["Progress"] + '/' + args["Required"];
            }
            else
            {
                progressText.text = string.Empty;
            }
        }
        Destroy(facebookButton);
        Destroy(twitterButton);
        Destroy(shareText.gameObject);

    }

    /// <summary>
    /// Opens the levels popup above this one, which stays in the manager's stack but disabled.
    /// </summary>
    private void OnLevels()
    {
        NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.LEVELS);
    }

    private void OnBack()
    {
        NonScriptableSingleton<PopupManager>.instance.HidePopup(this);

    }

}
