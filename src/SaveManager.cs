/*
 * Wraps PlayerPrefs with one key scheme per setting. Global flags use fixed keys; per-item values
 * join a prefix with an item id, a sound type or a level name from ValuesConverter. Booleans are
 * stored as ints, 1 for true and 0 for false, and any nonzero value reads as true. Most getters
 * return PlayerPrefs defaults (0, false as 0, empty string) when a key is missing, while a few
 * write a default first. ClearProgress reads the values that must survive a reset, wipes all
 * prefs, resets achievements and score, then writes the kept values back. SaveAll writes prefs to
 * disk and runs on pause and on terminate.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Collections.Generic;

public static class SaveManager {

    /// <summary>
    /// These strings are the stored names; renaming one leaves any value saved under the old name
    /// unread.
    /// </summary>
    static string _transitionKey = "TransitionKey";
    static string _laterKey = "LaterKey";

    const string qualKey = "Quality";
    const string qualSaveKey = "QualSave";
    const string andPurchKey = "andPurch_";
    const string gcLoginRefusedKey = "gcLoginRefusedKey";
    const string _firstlyLanguageSet = "FirstlyLanguageSet";
    const string _freeEnergyKey = "FreeEnergyKey";
    const string _langKey = "Language";
    const string rateKey = "Rate_";
    const string _fireflyAvailableKey = "FireflyAvailable";
    const string soundKey = "SType_";
    const string bonusKey = "_bonusDate";
    const string welcomeKey = "_welcomeKey";
    const string firstLaunchDate = "_firstLaunchDate";
    const string starsKey = "_stars";
    const string timeKey = "_time";
    const string levelComplKey = "_compl";
    const string ffEnergyStateKey = "FFEnegy_";
    const string achObjStateKey = "AObjState_";
    const string achProgKey = "AchProg_";
    const string boughtCountKey = "Bought_";
    const string harvestedEnergyKey = "HarvEnergy_";
    const string wastedEnergyKey = "WastedEnergy_";
    const string usedFireflyKey = "FireflyUsedOnLevel_";
    const string unlockKey = "UnlockKey";
    const string priceKey = "Price_";

    static string launchAmountKey = "launchAmount_";

    /// <summary>
    /// Writes prefs to disk only when the app pauses, not when it resumes.
    /// </summary>
    public static void OnPause(bool pause) { 
        if (pause) {
            SaveAll();
        }
    }

    public static void Terminate() {
        SaveAll();
    }

    public static void ClearProgress() {
        // Everything read before DeleteAll survives the reset: rate and later-pressed flags,
        // transition count, the four bought packs, energy totals, free-energy and firefly flags,
        // the language-setup flag, unlock status, sound and music, harvested flies, language,
        // quality and the per-item purchase flags.
        var rate = GetRateState();
        var alreadyLater = IsAlreadyLaterPressed();
        var transitionCount = GetTransitionCount();
        // Only these four pack names are carried over; counts saved under any other item name are
        // lost.
        var playCount1 = GetBoughtFlies("FFEnergyPack1");
        var playCount2 = GetBoughtFlies("FFEnergyPack2");
        var playCount3 = GetBoughtFlies("FFEnergyPack3");
        var playCount4 = GetBoughtFlies("FFEnergyPack4");
        var harvestedEnergy = GetHarvestedEnergy();
        var wastedEnergy = GetWastedEnergy();
        var freeEnergy = FreeEnergyAvailable();
        var fireflyAvailable = IsFireflyAvailable();
        var systemLanguage = NeedSetSystemlanguage();
        var unlocked = GetUnlockStatus();
        var sound = GetSoundSettings(SoundType.SOUNDS);
        var music = GetSoundSettings(SoundType.MUSIC);

        // Harvested flies are copied from the live profile into a WORLD_COUNT by
        // LEVELS_COUNT_ON_WORLD grid before DeleteAll runs.
        var worlds = new bool[PlayerProfile.WORLD_COUNT][];
        for (int iW = 0; iW < PlayerProfile.WORLD_COUNT; iW++) {
            worlds[iW] = new bool[GameConstants.LEVELS_COUNT_ON_WORLD];
            for (int iL = 0; iL < GameConstants.LEVELS_COUNT_ON_WORLD; iL++) {
                worlds[iW][iL] = PlayerProfile.instance[iW][iL].flyHarvested;                
            }            
        }

        var lang = GetLanguage();
        var quality = GetQuality();
        var qualitySaved = GetQualSaveState();

        var andPurchases = new Dictionary<string, bool>(PurchaseManager.purchaseItems.Count);

        foreach (var item in PurchaseManager.purchaseItems.Values) {
            andPurchases.Add(item.id, GetAndroidPurchItm(item.id));
        }

        // All kept values must already be read at this point; after this call every getter returns
        // its default.
        DeleteAll();

        SingleScript<AchManager>.instance.ResetAchievments();

        ScoreManager.instance.ResetScore();

        for (int iW = 0; iW < PlayerProfile.WORLD_COUNT; iW++) {
            for (int iL = 0; iL < GameConstants.LEVELS_COUNT_ON_WORLD; iL++) {
                if (worlds[iW][iL]) {
                    // Only levels whose fly was harvested are replayed, through
                    // PlayerProfile.HarvestFly.
                    PlayerProfile.HarvestFly(iW, iL);
                }
            }            
        }

        SaveLanguage(lang);

        // Flags that are only ever stored as true are written back only when they were set, since
        // false is already the state after deletion.
        if(rate)
            SaveRateState();
        if(alreadyLater)
            SaveAlreadyLaterPressed();
        if(fireflyAvailable)
            SaveFireflyAvailable();
        if(unlocked)
            SaveUnlockStatus();

        SaveTransitionCount(transitionCount);

        SaveBoughtFlies("FFEnergyPack1", playCount1);
        SaveBoughtFlies("FFEnergyPack2", playCount2);
        SaveBoughtFlies("FFEnergyPack3", playCount3);
        SaveBoughtFlies("FFEnergyPack4", playCount4);

        SaveHarvestedEnergy(harvestedEnergy);
        SaveWastedEnergy(wastedEnergy);

        // These keys record that free energy is gone and that the system language has been set, so
        // they are rewritten when the value read was false.
        if (!freeEnergy)
            FreeEnergyDisable();

        if (!systemLanguage) {
            AlreadySystemLanguageSet();
        }

        // Quality is restored only if it had been saved, so a quality that was never saved stays
        // unsaved.
        if (qualitySaved)
            SaveQuality(quality);
        SaveSoundSettings(sound, SoundType.SOUNDS);
        SaveSoundSettings(music, SoundType.MUSIC);

        foreach (var item in andPurchases){ 
            SaveAndroidPurchItm(item.Key, item.Value);
        }
    }
    /// <summary>
    /// Also marks quality as saved; without that mark GetQuality returns the level with int value
    /// 0.
    /// </summary>
    public static void SaveQuality(HardwareLevel qual){
        PlayerPrefs.SetInt(qualKey, (int)qual);
        PrefsSetBool(qualSaveKey, true);
    }
    public static HardwareLevel GetQuality(){
        return (HardwareLevel)PlayerPrefs.GetInt(qualKey);
    }
    public static bool GetQualSaveState() {
        return PrefsGetBool(qualSaveKey);
    }

    public static void SaveAndroidPurchItm(string id, bool val) {
        SetBool(andPurchKey + id, val);
    }
    public static bool GetAndroidPurchItm(string id) {
        return GetBool(andPurchKey + id);
    }

    public static bool GetGoogleRefusedLogin() {
        return GetBool(gcLoginRefusedKey);
    }
    public static void SetGoogleRefusedLogin(bool val) {
        SetBool(gcLoginRefusedKey, val);
    }


    public static int GetTransitionCount() {
        return GetInt(_transitionKey);
    }

    public static void SaveTransitionCount(int count) {
        SetInt(_transitionKey, count);
    }

    public static void SaveAlreadyLaterPressed() {
        SetBool(_laterKey, true);
    }

    public static bool IsAlreadyLaterPressed() {
        return GetBool(_laterKey);
    }

    public static void AlreadySystemLanguageSet() {
        SetBool(_firstlyLanguageSet, true);
    }

    /// <summary>
    /// Returns true until AlreadySystemLanguageSet has run once.
    /// </summary>
    public static bool NeedSetSystemlanguage() {
        return !GetBool(_firstlyLanguageSet);
    }

    /// <summary>
    /// The key records that free energy has been used up, so FreeEnergyAvailable returns true until
    /// this runs.
    /// </summary>
    public static void FreeEnergyDisable() {
        SetBool(_freeEnergyKey, true);
    }

    public static bool FreeEnergyAvailable() {
        return !GetBool(_freeEnergyKey);
    }

    public static void SaveLanguage(string lang) {
        SetString(_langKey, lang);
    }

    /// <summary>
    /// Returns an empty string when no language has been saved.
    /// </summary>
    public static string GetLanguage() {
        return GetString(_langKey);
    }

    public static void SaveRateState() {
        SetBool(rateKey, true);
    }

    public static bool GetRateState() {
        return GetBool(rateKey);
    }

    public static void SaveFireflyAvailable() {
        PrefsSetBool(_fireflyAvailableKey, true);
    }

    public static bool IsFireflyAvailable() {
        return PrefsGetBool(_fireflyAvailableKey);
    }

    // true -> on , false -> off
    public static void SaveSoundSettings( bool setting, SoundType soundType){
        // The enum name becomes part of the key, e.g. SoundType.MUSIC is stored under
        // "SType_MUSIC".
        PrefsSetBool(soundKey + soundType, setting);
    }

    public static bool GetSoundSettings(SoundType soundType) {
        // Never saved means on, as on a fresh install.
        return !PlayerPrefs.HasKey(soundKey + soundType) || PrefsGetBool(soundKey + soundType);
    }

    // return date like DateTime.Now
    public static void SetLastBonusDate(System.DateTime date){
        // Written and read in the invariant culture, so a culture change between runs reads the
        // same date.
        PlayerPrefs.SetString(bonusKey, date.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The first call stores the current time, so it returns now; later calls return that stored
    /// time until SetLastBonusDate replaces it.
    /// </summary>
    public static System.DateTime GetLastBonusDate(){
        if(!PlayerPrefs.HasKey(bonusKey))
            PlayerPrefs.SetString(bonusKey, System.DateTime.Now.ToString(CultureInfo.InvariantCulture));
        return DateTime.Parse(PlayerPrefs.GetString(bonusKey), CultureInfo.InvariantCulture);
    }

    // true - has welcome packet already, else not
    public static void SetWelcomeFlag(bool flag){
        PlayerPrefs.SetInt(welcomeKey, flag ? 1 : 0);
    }

    public static bool GetWelcomeFlag(){
        if(!PlayerPrefs.HasKey(welcomeKey))
            PlayerPrefs.SetInt(welcomeKey, 0);
        // Stores 0 on the first read, so a missing key reads as false.
        return PlayerPrefs.GetInt(welcomeKey) > 0;
    }

    // Return values on the current day after the starting of playing, starting from 0
    public static int GetPlayingDay(){
        // The first call stores now as the first launch date, so the count starts at 0.
        if(!PlayerPrefs.HasKey(firstLaunchDate))
            PlayerPrefs.SetString(firstLaunchDate, System.DateTime.Now.ToString(CultureInfo.InvariantCulture));
        System.DateTime firstDate = DateTime.Parse(PlayerPrefs.GetString(firstLaunchDate), CultureInfo.InvariantCulture);
        // Days counts whole 24-hour spans, not calendar days: first launched at 23:00, at 08:00
        // the next morning it still returns 0.
        return (System.DateTime.Now - firstDate).Days;
    }

    // save amount of already collected star for a given level.
    // far example SaveStarsForLevel(1, 2, 7) means 7 stars for the 3th level on the 2nd world.
    public static void SaveStarsForLevel(int world, int level, int starsAmount){
        // SaveStarsForLevel(1, 2, 7) writes 7 under "Level_1_2_stars".
        SetInt(ValuesConverter.LevelName(world, level) + starsKey, starsAmount);
    }

    public static int GetStarsForLevel(int world, int level){
        return GetInt(ValuesConverter.LevelName(world, level) + starsKey);
    }

    public static void SaveTimeForLevel(int world, int level, float time) {
        SetFloat(ValuesConverter.LevelName(world, level) + timeKey, time);
    }

    public static float GetTimeForLevel(int world, int level) {
        return GetFloat(ValuesConverter.LevelName(world, level) + timeKey);
    }

    /// <summary>
    /// Stored as the enum's int value; a missing key reads as the LevelState whose value is 0.
    /// </summary>
    public static void SaveLevelCompleteness(int world, int level, LevelState completeness){
        SetInt(ValuesConverter.LevelName(world, level) + levelComplKey, (int)completeness);
    }

    public static LevelState GetLevelCompleteness(int world, int level){
        return (LevelState)GetInt(ValuesConverter.LevelName(world, level) + levelComplKey);
    }

    //if level completed the free energy flies ever will captured that will save this value, 
    public static void SaveEnergyState(int world, int level) {
        // Here the prefix comes before the level name, unlike the stars, time and completeness
        // keys, e.g. "FFEnegy_Level_1_2".
        SetBool(ffEnergyStateKey + ValuesConverter.LevelName(world, level), true);
    }

    public static bool GetEnergyState(int world, int level) {
        return GetBool(ffEnergyStateKey + ValuesConverter.LevelName(world, level));
    }

    //In-game object state
    public static void SaveAchObjectState(string achID) {
        SetBool(achObjStateKey + achID, true);
    }

    public static bool GetAchObjectState(string achID) {
        return GetBool(achObjStateKey + achID);
    }

    //In Game achievment progress
    public static void SaveAchProgress(int progress, string achName) {
        SetInt(achProgKey + achName, progress);
    }

    public static int GetAchProgress(string achName) {
        return GetInt(achProgKey + achName);
    }

    //purchase CA
    public static void SaveBoughtFlies(string item, int amount) {
        PlayerPrefs.SetInt(boughtCountKey + item, amount);
    }

    public static int GetBoughtFlies(string item) {
        return PlayerPrefs.GetInt(boughtCountKey + item);
    }

    //energy
    public static void SaveHarvestedEnergy(int amount) {
        PlayerPrefs.SetInt(harvestedEnergyKey, amount);
    }

    public static int GetHarvestedEnergy() {
        return PlayerPrefs.GetInt(harvestedEnergyKey);
    }

    //energy
    public static void SaveWastedEnergy(int amount) {
        PlayerPrefs.SetInt(wastedEnergyKey, amount);
    }

    public static int GetWastedEnergy() {
        return PlayerPrefs.GetInt(wastedEnergyKey);
    }

    public static void SaveFireflyUsed(int world, int level){ 
        // Builds its own key without LevelName: world 1, level 2 gives "FireflyUsedOnLevel_1_2".
        SetBool(usedFireflyKey +world +"_" +level, true);
    }

    public static bool GetFireflyUsed(int world, int level){
        return GetBool(usedFireflyKey + world + "_" + level);
    }

    public static void SaveUnlockStatus() {
        SetBool(unlockKey, true);
    }

    public static bool GetUnlockStatus() {
        return GetBool(unlockKey);        
    }

    /// <summary>
    /// The price is stored exactly as the string it is given.
    /// </summary>
    public static void SavePrice(string name, string price){
        PlayerPrefs.SetString(priceKey + name, price);
    }

    public static string GetPrice(string name) {
        return PlayerPrefs.GetString(priceKey + name);
    }

    /// <summary>
    /// The pair's Key is the world and Value the level: (1, 2) gives "launchAmount_Level_1_2".
    /// </summary>
    public static void SaveLevelLaunchAmount(KeyValuePair<int, int> level, int value) {
        SetInt(launchAmountKey + ValuesConverter.LevelName(level), value);
    }

    public static int GetLevelLaunchAmount(KeyValuePair<int, int> level) {
        return GetInt(launchAmountKey + ValuesConverter.LevelName(level));
    }


    public static void PrefsSetBool(string key, bool value) {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static bool PrefsGetBool(string key) {
        // Any nonzero value reads as true, and a missing key reads as false.
        return PlayerPrefs.GetInt(key) == 0 ? false : true;
    }

    static string GetString(string key) {
        return PlayerPrefs.GetString(key);
    }

    static void SetString(string key, string value) {
        PlayerPrefs.SetString(key, value);
    }

    static int GetInt(string key) {
        return PlayerPrefs.GetInt(key);
    }

    static void SetInt(string key, int value) {
        PlayerPrefs.SetInt(key, value);
    }

    static float GetFloat(string key) {
        return PlayerPrefs.GetFloat(key);
    }

    static void SetFloat(string key, float value) {
        PlayerPrefs.SetFloat(key, value);
    }

    static bool GetBool(string key) {
        return PrefsGetBool(key);
    }

    static void SetBool(string key, bool value) {
        PrefsSetBool(key, value);
    }

    /// <summary>
    /// Removes every PlayerPrefs key the app holds, including ones not written by this class, so
    /// callers such as ClearProgress must read what they keep first.
    /// </summary>
    public static void DeleteAll() {
        PlayerPrefs.DeleteAll();        
    }

    public static void SaveAll() {
        PlayerPrefs.Save();
    }
}
