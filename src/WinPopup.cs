using UnityEngine;

/// <summary>
/// The popup of a won level: it shows the level and lights one star for each star the bud's
/// finale splashes; its button leads back to the level menu.
/// </summary>
public class WinPopup : PopupBase
{
    public TextMesh titleText;
    public GameObject[] stars;
    public ParticleSystem splash;

    public override void BuildGUI()
    {
        titleText.text = LocaleManager.GetText("LevelName") + " " + (PlayerProfile.currentLevel.Value + 1);
        foreach (GameObject star in stars)
            star.SetActive(false);
        SoundManager.PlaySound("PopUp", false);
    }

    public void Splash()
    {
        splash.Play();
    }

    public void SplashStar(int starIndex)
    {
        stars[starIndex].SetActive(true);
    }

    private void OnMenu()
    {
        MainMenuManager.EnableMainMenuOnLoad(false);
        SingleScript<GameManager>.instance.UnloadWithFade(SceneType.MENU);
        NonScriptableSingleton<PopupManager>.instance.HidePopup(this, true);
        SoundManager.StopMusic("Embient", true);
    }
}
