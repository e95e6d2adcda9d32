using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
    static CheckButton Check(Component popup, string name, string invokeOnUp)
    {
        GameObject b = Build.Child(popup, name);
        b.AddComponent<BoxCollider>();
        CheckButton button = b.AddComponent<CheckButton>();
        button.checkBox = Build.Child(b.transform, "check");
        button.target = popup.gameObject;
        button.invokeOnDown = "";
        button.invokeOnUp = invokeOnUp;
        return button;
    }

    static void SettingsPrefab()
    {
        SettingsPopup p = Build.Popup<SettingsPopup>(PopupTypes.SETTINGS);
        p.soundButton = Check(p, "sound", "OnSound");
        p.musicButton = Check(p, "music", "OnMusic");
        Build.Button(p, "OnLanguage");
        Build.Button(p, "OnCredits");
        Build.Button(p, "OnBack");
    }

    static void Tap(PopupBase popup, string handler)
    {
        Build.Tap(popup.GetComponentsInChildren<GolButton>().First(b => b.invokeOnUp == handler));
    }

    static PopupBase Settings()
    {
        return PopupManager.instance.ShowPopup(PopupTypes.SETTINGS);
    }

    static AudioSource Audio(string clip)
    {
        return Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().FirstOrDefault(s => s.clip.name == clip);
    }

    [Fact]
    public void SoundAndMusicSwitchedOffStayOffWhenTheSettingsOpenAgain()
    {
        SettingsPrefab();
        SoundManager.PlayMusic("Epic", false, true);
        var settings = (SettingsPopup)Settings();
        Assert.True(settings.soundButton.checkBox.activeSelf && settings.musicButton.checkBox.activeSelf);

        Tap(settings, "OnMusic");
        Assert.False(settings.musicButton.checkBox.activeSelf);
        Assert.False(Audio("Epic").isPlaying);
        Assert.True(Audio("Button").isPlaying);
        Tap(settings, "OnSound");
        Assert.False(Audio("Button").isPlaying);
        Tap(settings, "OnBack");
        EngineHost.RunFor(1f);

        settings = (SettingsPopup)Settings();
        Assert.False(settings.soundButton.checkBox.activeSelf || settings.musicButton.checkBox.activeSelf);
        SoundManager.PlayMusic("Epic", false, true);
        Assert.False(Audio("Epic").isPlaying);
        Tap(settings, "OnMusic");
        Assert.True(settings.musicButton.checkBox.activeSelf);
        Assert.True(Audio("Epic").isPlaying);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void SoundsPlayPerOwnerAndLoopWhereAsked()
    {
        var a = new GameObject("a", typeof(CustomBehaviour)).GetComponent<CustomBehaviour>();
        var b = new GameObject("b", typeof(CustomBehaviour)).GetComponent<CustomBehaviour>();
        SoundManager.PlaySound(a, "FatRay", true);
        SoundManager.PlaySound(b, "FatRay", true);
        SoundManager.PlaySound("PopUp");
        EngineHost.RunFor(3f);
        Assert.False(Audio("PopUp").isPlaying);

        SoundManager.StopSound(a, "FatRay");
        Assert.False(a.GetComponent<AudioSource>().isPlaying);
        Assert.True(b.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void LanguageStartsAsTheSystemsThenFrenchThenBackToEnglish()
    {
        SettingsPrefab();
        LanguagePopup prefab = Build.Popup<LanguagePopup>(PopupTypes.LANGUAGE);
        prefab.LanguageButtons = Enumerable.Range(1, 11).Select(i => Check(prefab, "lang" + i, "OnLanguage" + i).gameObject).ToArray();
        foreach (GameObject b in prefab.LanguageButtons)
            Build.Text(b.transform, "label");
        Build.Button(prefab, "OnBack");
        EngineHost.systemLanguage = SystemLanguage.German;
        PopupBase settings = Settings();

        Tap(settings, "OnLanguage");
        var languages = (LanguagePopup)PopupManager.instance.currentPopup;
        CheckButton[] buttons = languages.LanguageButtons.Select(b => b.GetComponent<CheckButton>()).ToArray();
        Assert.Equal("Deutsch", languages.LanguageButtons[2].GetComponentInChildren<TextMesh>().text);
        Assert.Equal(new[] { 2 }, Enumerable.Range(0, 11).Where(i => buttons[i].checkBox.activeSelf));
        Tap(languages, "OnLanguage2");
        Assert.Equal(new[] { 1 }, Enumerable.Range(0, 11).Where(i => buttons[i].checkBox.activeSelf));
        Assert.Equal("Voulez-vous vraiment quitter ?", LocaleManager.GetText("exit.text"));
        Assert.Equal("World 1", LocaleManager.GetText("World1Name"));
        Tap(languages, "OnBack");
        EngineHost.RunFor(1f);
        Assert.Equal("fr", NerdFlurry.events.Last(e => e.eventId == "Change language").parameters["SET_TO:"]);

        Tap(settings, "OnLanguage");
        languages = (LanguagePopup)PopupManager.instance.currentPopup;
        Assert.True(languages.LanguageButtons[1].GetComponent<CheckButton>().checkBox.activeSelf);
        Tap(languages, "OnLanguage1");
        Assert.True(languages.LanguageButtons[0].GetComponent<CheckButton>().checkBox.activeSelf);
        Tap(languages, "OnBack");
        Assert.Equal("en", NerdFlurry.events.Last(e => e.eventId == "Change language").parameters["SET_TO:"]);
        Assert.Equal("en", SaveManager.GetLanguage());
        Assert.Equal("Do you really want to quit?", LocaleManager.GetText("exit.text"));
        Assert.Same(settings, PopupManager.instance.currentPopup);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void CreditsTurnTheCamerasOffAndBackOn()
    {
        SettingsPrefab();
        CreditsPopup prefab = Build.Popup<CreditsPopup>(PopupTypes.CREDITS);
        prefab.ver = Build.Text(prefab, "ver");
        Build.Button(prefab, "OnBack");
        var cameras = new GameObject("cameras", typeof(Camera), typeof(CameraController));
        GameObject labels = Build.Child(cameras.transform, "Camera");
        labels.AddComponent<Camera>();

        Tap(Settings(), "OnCredits");
        var credits = (CreditsPopup)PopupManager.instance.currentPopup;
        Assert.Equal("Version " + GlobalConfig.VERSION, credits.ver.text);
        Assert.False(cameras.activeSelf || labels.activeSelf);
        Assert.Contains(NerdFlurry.events, e => e.eventId == "Go to credits");
        Tap(credits, "OnBack");
        Assert.True(cameras.activeSelf && labels.activeSelf);
        Assert.Empty(EngineHost.errors);
    }

    [Fact]
    public void ExitCancelClosesAndOkQuitsAfterSchedulingTheReminders()
    {
        ExitPopup prefab = Build.Popup<ExitPopup>(PopupTypes.EXIT);
        prefab.text = Build.Text(prefab, "text");
        Build.Button(prefab, "OnOK");
        Build.Button(prefab, "OnCancel");
        PopupManager pm = PopupManager.instance;

        Tap(pm.ShowPopup(PopupTypes.EXIT), "OnCancel");
        Assert.False(pm.isPopup || EngineHost.quitRequested);
        EngineHost.RunFor(1f);

        var exit = (ExitPopup)pm.ShowPopup(PopupTypes.EXIT);
        Assert.Equal("Do you really want to quit?", exit.text.text);
        Tap(exit, "OnOK");
        Assert.False(pm.isPopup);
        Assert.True(EngineHost.quitRequested);
        Assert.Equal(3, AndroidNotificationManager.Instance.scheduled.Count);
    }
}
