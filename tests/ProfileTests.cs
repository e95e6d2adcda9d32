/*
 * Tests PlayerProfile progression and the saved data around it. It covers level unlocking, world
 * availability, the high-scores popup text, what ClearProgress keeps, the daily bonus and
 * playing-day count across cultures, and the LoadingPopup progress clip. Complete selects the
 * level before saving, because SaveLevelResult takes no level and writes to the current one.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProfileTests : GameTest
{
    static void Complete(int world, int level, int stars, float time)
    {
        PlayerProfile.instance.SetCurrentLevel(world, level);
        PlayerProfile.instance.SaveLevelResult(stars, time);
    }

    [Fact]
    public void LevelsOpenInOrderAndPaidWorldsOnlyWithTheBoughtUnlock()
    {
        PlayerProfile p = PlayerProfile.instance;
        // A fresh profile opens only level 0 of world 0, and world 1 is not available.
        Assert.Equal(LevelState.OPENED, p[0][0].levelState);
        Assert.All(p[0].Skip(1), l => Assert.Equal(LevelState.UNAVAILABLE, l.levelState));
        Assert.False(PlayerProfile.IsWorldAvailable(1));

        Complete(0, 0, 2, 50f);
        Complete(0, 1, 2, 50f);
        // Finishing levels 0 and 1 opens level 2 and lists two completed levels, but the world is
        // neither full nor completed.
        Assert.Equal(LevelState.OPENED, p[0][2].levelState);
        Assert.Equal(2, PlayerProfile.completedLevelsForCurrentWorld.Length);
        Assert.False(PlayerProfile.isCurrentWorldFull || PlayerProfile.isCurrentWorldCompleted);
        // Completing world 0 through Menu makes it full and completed and makes world 1 available;
        // completing world 1 still leaves world 2 closed.
        Menu.Complete(0, 25);
        Assert.True(PlayerProfile.isCurrentWorldFull && PlayerProfile.isCurrentWorldCompleted);
        Assert.Equal(1, PlayerProfile.lastAvailWorld);
        Assert.True(PlayerProfile.IsWorldAvailable(1));

        Menu.Complete(1, 25);
        Assert.Equal(2, PlayerProfile.lastAvailWorld);
        Assert.False(PlayerProfile.IsWorldAvailable(2));
    }

    [Fact]
    public void HighScoresShowTheCompletedLevelsWithTheirBestScores()
    {
        LevelsPopup prefab = Build.Popup<LevelsPopup>(PopupTypes.LEVELS);
        prefab.tittleMesh = Build.Text(prefab, "title");
        prefab.tMesh = Build.Text(prefab, "scores");
        prefab.endGag = Build.Child(prefab, "end").transform;
        Build.Button(prefab, "OnBack");
        Complete(0, 0, 3, 100f);
        Complete(0, 1, 1, 20f);
        // Level 0 is saved twice, yet the text shows a single best score for it, 3200.
        Complete(0, 0, 2, 10f);

        var levels = (LevelsPopup)PopupManager.instance.ShowPopup(PopupTypes.LEVELS);
        Assert.Equal("High scores", levels.tittleMesh.text);
        Assert.Equal("World 1 completed\nLevel 1:  3200\nLevel 2:  1280\n\n", levels.tMesh.text);
        Assert.Equal(-69.6f, levels.endGag.localPosition.z, 3);
        Build.Tap(levels.GetComponentInChildren<GolButton>());
        Assert.False(PopupManager.instance.isPopup);
    }

    [Fact]
    public void ClearProgressWipesTheLevelsAndKeepsPurchasesSettingsAndEnergy()
    {
        new GameObject("achievements", typeof(AchManager));
        Complete(0, 0, 3, 10f);
        Complete(0, 1, 3, 10f);
        // Sets one value of each kind that ClearProgress must keep: a fly harvested on level 1,
        // the bought unlock, an energy pack count of 3, music off, locale fr, two transitions and
        // 4 harvested energy.
        PlayerProfile.HarvestFly(0, 1);
        Assert.Equal(3290, PlayerProfile.GetScoreForLevel(0, 0));
        BillingService.SetPurchaseResult(BillingService.PurchaseResult.Succeed);
        PurchaseManager.MakePurchase("Unlock1", 1);
        EngineHost.Frame();
        PurchaseManager.MakePurchase("FFEnergyPack2", 3);
        EngineHost.Frame();
        SoundManager.SwitchSound(SoundType.MUSIC, false);
        LocaleManager.SetLocale("fr");
        RateManager.instance.IncreaseTransitionCounter();
        RateManager.instance.IncreaseTransitionCounter();
        SaveManager.SaveHarvestedEnergy(4);

        SaveManager.ClearProgress();
        PlayerProfile p = PlayerProfile.instance;
        Assert.Equal((LevelState.OPENED, LevelState.UNAVAILABLE), (p[0][0].levelState, p[0][1].levelState));
        // With its stars cleared, level 0 scores 300, down from 3290 before.
        Assert.Equal((0, 300), (p[0][0].gotStars, PlayerProfile.GetScoreForLevel(0, 0)));
        // The fly harvested on level 1 stays marked even though its level is closed again.
        Assert.True(p[0][1].flyHarvested);
        Assert.True(SaveManager.GetUnlockStatus());
        Assert.Equal(3, SaveManager.GetBoughtFlies("FFEnergyPack2"));
        Assert.False(SaveManager.GetSoundSettings(SoundType.MUSIC));
        Assert.True(SaveManager.GetSoundSettings(SoundType.SOUNDS));
        Assert.Equal(("fr", 2, 4), (SaveManager.GetLanguage(), SaveManager.GetTransitionCount(), SaveManager.GetHarvestedEnergy()));
    }

    [Fact]
    public void BonusComesOnANewDayAndPlayingDaysCountFromTheFirstCall()
    {
        // Dates saved under one culture are read under another.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // With no bonus date saved, CheckBonus is false under both cultures and the playing day
        // starts at 0.
        Assert.False(BonusManager.CheckBonus());
        Assert.Equal(0, SaveManager.GetPlayingDay());
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        Assert.False(BonusManager.CheckBonus());
        // A bonus date of yesterday yields a bonus; today's does not.
        BonusManager.SetLastBonusDate(DateTime.Now.AddDays(-1));
        Assert.True(BonusManager.CheckBonus());
        BonusManager.SetLastBonusDate(DateTime.Now);
        Assert.False(BonusManager.CheckBonus());

        Assert.Equal(0, SaveManager.GetPlayingDay());
        // The first-launch date is written in the invariant culture three days back and read while
        // en-US is current, giving day 3.
        PlayerPrefs.SetString("_firstLaunchDate", DateTime.Now.AddDays(-3).ToString(CultureInfo.InvariantCulture));
        Assert.Equal(3, SaveManager.GetPlayingDay());
        // Restores the culture captured at the start.
        CultureInfo.CurrentCulture = culture;
    }

    [Fact]
    public void LoadingProgressHoldsTheClipAtTheRate()
    {
        var go = new GameObject("loading", typeof(Animation));
        var popup = go.AddComponent<LoadingPopup>();
        popup.animModel = go.GetComponent<Animation>();
        popup.animModel.AddClip(new AnimationClip { length = 2f }, "Progress");
        popup.SetProgress(0.25f);
        EngineHost.RunFor(1f);
        // The clip is 2 s long, and SetProgress(0.25) holds it at 0.5 s, a quarter of its length,
        // still enabled after a second.
        Assert.Equal((0.5f, true), ((float)Math.Round(popup.animModel["Progress"].time, 3), popup.animModel["Progress"].enabled));
    }
}
