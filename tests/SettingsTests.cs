/*
 * Drives the settings, language, credits and exit popups by building minimal prefabs with the
 * Build helpers and showing them through PopupManager.instance. It then taps their handlers by
 * name and checks check-box states, AudioSource playback, NerdFlurry events and EngineHost flags.
 * Each test builds every prefab it needs before a popup of that type is shown. Taps take effect at
 * once, while closing a popup is followed by EngineHost.RunFor so that it finishes before the next
 * step.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
    /// <summary>
    /// Wraps a child named name as a CheckButton that calls invokeOnUp, and gives it a "check"
    /// child as its checkBox. The tests read that child's activeSelf as the on/off state.
    /// </summary>
    static CheckButton Check(Component popup, string name, string invokeOnUp)
    {
        CheckButton button = Build.Button<CheckButton>(Build.Child(popup, name), popup, invokeOnUp);
        button.checkBox = Build.Child(button, "check");
        return button;
    }

    /// <summary>
    /// The handler names given here are the ones Build.Tap invokes later, so the two must match
    /// exactly.
    /// </summary>
    static void SettingsPrefab()
    {
        SettingsPopup p = Build.Popup<SettingsPopup>(PopupTypes.SETTINGS);
        p.soundButton = Check(p, "sound", "OnSound");
        p.musicButton = Check(p, "music", "OnMusic");
        Build.Button(p, "OnLanguage");
        Build.Button(p, "OnCredits");
        Build.Button(p, "OnBack");
    }

    static PopupBase Settings()
    {
        return PopupManager.instance.ShowPopup(PopupTypes.SETTINGS);
    }

    static AudioSource Audio(string clip)
    {
        // FirstOrDefault yields null when no source has that clip, so the isPlaying read that
        // follows would throw instead of failing an assertion.
        return Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().FirstOrDefault(s => s.clip.name == clip);
    }

    [Fact]
    public void SoundAndMusicSwitchedOffStayOffWhenTheSettingsOpenAgain()
    {
        SettingsPrefab();
        // Music must already be playing when settings open, so that switching it off has something
        // to stop.
        SoundManager.PlayMusic("Epic", false, true);
        var settings = (SettingsPopup)Settings();
        // With nothing saved, both switches start checked.
        Assert.True(settings.soundButton.checkBox.activeSelf && settings.musicButton.checkBox.activeSelf);

        Build.Tap(settings, "OnMusic");
        Assert.False(settings.musicButton.checkBox.activeSelf);
        Assert.False(Audio("Epic").isPlaying);
        // Sound is still on here, so the tap itself plays the "Button" click.
        Assert.True(Audio("Button").isPlaying);
        Build.Tap(settings, "OnSound");
        // The click of this tap must not play once sound is off.
        Assert.False(Audio("Button").isPlaying);
        Build.Tap(settings, "OnBack");
        EngineHost.RunFor(1f);

        // A fresh instance must show both switches off, so the choices outlast the popup.
        settings = (SettingsPopup)Settings();
        Assert.False(settings.soundButton.checkBox.activeSelf || settings.musicButton.checkBox.activeSelf);
        // A music request made while music is off stays silent, yet turning music on at 56 starts
        // that same clip.
        SoundManager.PlayMusic("Epic", false, true);
        Assert.False(Audio("Epic").isPlaying);
        Build.Tap(settings, "OnMusic");
        Assert.True(settings.musicButton.checkBox.activeSelf);
        Assert.True(Audio("Epic").isPlaying);
    }

    [Fact]
    public void SoundsPlayPerOwnerAndLoopWhereAsked()
    {
        // Each owner gets its own AudioSource, which is why StopSound on a leaves b's loop
        // running.
        var a = new GameObject("a", typeof(CustomBehaviour)).GetComponent<CustomBehaviour>();
        var b = new GameObject("b", typeof(CustomBehaviour)).GetComponent<CustomBehaviour>();
        SoundManager.PlaySound(a, "FatRay", true);
        SoundManager.PlaySound(b, "FatRay", true);
        SoundManager.PlaySound("PopUp");
        // Three simulated seconds let the one-shot PopUp finish while both looped FatRay sources
        // keep playing.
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
        // Eleven buttons lang1..lang11 use handlers OnLanguage1..OnLanguage11, so array index i
        // belongs to OnLanguage(i+1).
        prefab.LanguageButtons = Enumerable.Range(1, 11).Select(i => Check(prefab, "lang" + i, "OnLanguage" + i).gameObject).ToArray();
        foreach (GameObject b in prefab.LanguageButtons)
            Build.Text(b.transform, "label");
        Build.Button(prefab, "OnBack");
        // Set before the first show, so the popup preselects index 2, the button labelled
        // "Deutsch".
        EngineHost.systemLanguage = SystemLanguage.German;
        PopupBase settings = Settings();

        Build.Tap(settings, "OnLanguage");
        var languages = (LanguagePopup)PopupManager.instance.currentPopup;
        // Returns the zero-based indices of checked buttons. For example, after OnLanguage2 it
        // returns { 1 }.
        int[] Checked() => Enumerable.Range(0, 11).Where(i => languages.LanguageButtons[i].GetComponent<CheckButton>().checkBox.activeSelf).ToArray();
        Assert.Equal("Deutsch", languages.LanguageButtons[2].GetComponentInChildren<TextMesh>().text);
        Assert.Equal(new[] { 2 }, Checked());
        // Choosing index 1 switches LocaleManager to French at once, while "World1Name" still
        // reads "World 1".
        Build.Tap(languages, "OnLanguage2");
        Assert.Equal(new[] { 1 }, Checked());
        Assert.Equal("Voulez-vous vraiment quitter ?", LocaleManager.GetText("exit.text"));
        Assert.Equal("World 1", LocaleManager.GetText("World1Name"));
        Build.Tap(languages, "OnBack");
        EngineHost.RunFor(1f);
        // The "Change language" event carries the new code under "SET_TO:".
        Assert.Equal("fr", NerdFlurry.events.Last(e => e.eventId == "Change language").parameters["SET_TO:"]);

        Build.Tap(settings, "OnLanguage");
        languages = (LanguagePopup)PopupManager.instance.currentPopup;
        Assert.Equal(new[] { 1 }, Checked());
        Build.Tap(languages, "OnLanguage1");
        Assert.Equal(new[] { 0 }, Checked());
        Build.Tap(languages, "OnBack");
        // Back to English: the event and SaveManager.GetLanguage() both give "en".
        Assert.Equal(("en", "en"), (NerdFlurry.events.Last(e => e.eventId == "Change language").parameters["SET_TO:"], SaveManager.GetLanguage()));
        Assert.Equal("Do you really want to quit?", LocaleManager.GetText("exit.text"));
        // Closing the language list leaves the settings popup current.
        Assert.Same(settings, PopupManager.instance.currentPopup);
    }

    [Fact]
    public void CreditsTurnTheCamerasOffAndBackOn()
    {
        SettingsPrefab();
        CreditsPopup prefab = Build.Popup<CreditsPopup>(PopupTypes.CREDITS);
        prefab.ver = Build.Text(prefab, "ver");
        Build.Button(prefab, "OnBack");
        // Credits must deactivate both the CameraController root and its child camera, and Back
        // must reactivate them.
        var cameras = new GameObject("cameras", typeof(Camera), typeof(CameraController));
        GameObject labels = Build.Child(cameras.transform, "Camera");
        labels.AddComponent<Camera>();

        Build.Tap(Settings(), "OnCredits");
        var credits = (CreditsPopup)PopupManager.instance.currentPopup;
        Assert.Equal("Version " + GlobalConfig.VERSION, credits.ver.text);
        Assert.False(cameras.activeSelf || labels.activeSelf);
        Assert.Contains(NerdFlurry.events, e => e.eventId == "Go to credits");
        Build.Tap(credits, "OnBack");
        Assert.True(cameras.activeSelf && labels.activeSelf);
    }

    [Fact]
    public void ExitCancelClosesAndOkQuitsAfterSchedulingTheReminders()
    {
        Scenes.Register();
        PopupManager pm = PopupManager.instance;

        // Cancel closes the exit popup without requesting a quit.
        Build.Tap(pm.ShowPopup(PopupTypes.EXIT), "OnCancel");
        Assert.False(pm.isPopup || EngineHost.quitRequested);
        EngineHost.RunFor(1f);

        var exit = (ExitPopup)pm.ShowPopup(PopupTypes.EXIT);
        Assert.Equal("Do you really want to quit?", exit.text.text);
        Build.Tap(exit, "OnOK");
        Assert.False(pm.isPopup);
        Assert.True(EngineHost.quitRequested);
        // OK hides the popup, requests the quit and has three notifications scheduled.
        Assert.Equal(3, AndroidNotificationManager.Instance.scheduled.Count);
    }
}
