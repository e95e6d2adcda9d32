/*
 * Builds the main-menu world map and tracks which world is current. Awake must run CreateScene
 * before LoadProgressFromProfile, because loading progress writes level states into the world
 * items CreateScene instantiates. Progress loading picks the current level from PlayerProfile,
 * links neighbouring worlds, hides level markers of worlds that are not current and sets up the
 * camera. SetCurrentWorld enables only the new current world's collider, and effects show only for
 * that world and its neighbours. A static flag set with EnableMainMenuOnLoad decides whether the
 * scene opens on the main menu popup or straight on level select.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MainMenuManager : SingleScript<MainMenuManager>
{
    public static bool isMainMenuDisabled { get; private set; }
	
    private Int32 _curWorldNum;
    
    private MainMenuWorldItem[] _worldItems = new MainMenuWorldItem[GameConstants.WORLDS_COUNT];
	
	//prop
	public MainMenuWorldItem this[int index] { get { return _worldItems[index]; } }
	public int currentWorldNum { get { return _curWorldNum; } }
	public MainMenuWorldItem currentWorld { get { return _worldItems[_curWorldNum]; } }
    public MainMenuWorldItem lastWorld { get { return _worldItems[_worldItems.Length-1]; } }
	
	/// <summary>
	/// Yields the worlds in order, so foreach over the manager visits world 0 first.
	/// </summary>
	public IEnumerator GetEnumerator()
	{
		for (int i = 0; i < GameConstants.WORLDS_COUNT; i++)
			yield return _worldItems[i];
	}
	
	#region Unity Life Cycle
	
	//init
	private void Awake()
	{
		InitialiseInstance ();
        CreateScene();
		LoadProgressFromProfile ();

        // On straight level select with no world just completed, the menu buttons show and the
        // 1-based world number is logged.
        if (isMainMenuDisabled)
        {
            if (CSCompleteWorld.worldCompleted == OpenWorld.NONE)
            {
                SingleScript<MenuGUI>.instance.Show();

                Dictionary<string, string> args = new Dictionary<string, string>();
                args.Add("TREE_NAME: ", (SingleScript<MainMenuManager>.instance.currentWorldNum + 1).ToString());
                AnalyticsManager.LogEventWithArgs("Go to level select menu", args, false);
            }
        }
        else
        {
            NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.MAIN_MENU,false);
        }

        SoundManager.PlayMusic("Epic", false, true);
	}
	
	private void OnDestroy() {}
	
	#endregion

	public void LoadProgressFromProfile()
	{
		SetProgress();
		
		Boolean setCurLvlFromProf = false;
		
		if(CSCompleteWorld.worldCompleted == OpenWorld.NONE)
		{
			// On a first entry, straight from the opening, start at the first level of the last
			// available world.
			if(SceneLoader.prevSceneType == SceneType.OPENING)
			{
                NonScriptableSingleton<PlayerProfile>.instance.SetCurrentLevel(PlayerProfile.lastAvailWorld, 0);
            }
            else if(!PlayerProfile.isCurrentWorldCompleted)
            {
                // With the current world unfinished, the current level becomes the first one after
                // the completed ones (4 completed gives level index 4), and the camera later goes
                // to that level.
                NonScriptableSingleton<PlayerProfile>.instance.SetCurrentLevel(PlayerProfile.currentLevel.Key, PlayerProfile.completedLevelsForCurrentWorld.Length);
                setCurLvlFromProf = true;
			}
            
            SetCurrentWorld(PlayerProfile.currentLevel.Key);
            SwitchWorldLevels(false);
        }
        else
		{
            SetCurrentWorld(PlayerProfile.currentLevel.Key);
            // With a world just completed, every world's level markers are switched off.
            SwitchWorldLevels(true);
        }
        
        if(setCurLvlFromProf)
        {
            SingleScript<CameraController>.instance.SetUp(PlayerProfile.currentLevel.Key, PlayerProfile.currentLevel.Value);
        }
        else
        {
            SingleScript<CameraController>.instance.SetUp(false);
        }
    }





    public void SetCurrentWorld(Int32 index)
    {
        // The old world's collider is turned off before the index changes, so this call leaves
        // only the new current world's collider enabled.
        _worldItems[_curWorldNum].collider.enabled = false;
		
        _curWorldNum = index;
		
        _worldItems[_curWorldNum].collider.enabled = true;
		
		SwitchWorldsParticles();
    }
    
    public void SwitchWorldsParticles()
    {
        for (int i = 0; i < GameConstants.WORLDS_COUNT; i++)
        {
			// With current world 0 this shows worlds 0 and 1; with world 3 it shows worlds 2, 3
			// and 4.
			Boolean showVFX = (i == _curWorldNum || i == _curWorldNum-1 || i == _curWorldNum+1);
            _worldItems[i].SwitchParticles(showVFX);
        }
    }

    public static void EnableMainMenuOnLoad(bool value)
    {
        isMainMenuDisabled = !value;
    }
	
	public static string GetPath()
	{
		return Platform.hardwareLevel == HardwareLevel.LEVEL_0 ? "Prefabs/MenuLow/" : "Prefabs/MenuNorm/";
	}
	
	private void CreateScene()
	{
		// x positions per world, so the prefabs w_0, w_1 and onward are laid out along -x; six
		// positions are listed.
		float[] worldPoses = new float[]{0,-761.5f, -1497.8f, -2238f, -3020f, -4200f};
		string path = GetPath();
		
		for(Int32 i=0;i<GameConstants.WORLDS_COUNT;i++)
		{
			GameObject _obj = (GameObject)Instantiate(Resources.Load(path + "w_" + i.ToString()), new Vector3(worldPoses[i],0,0), Quaternion.identity);
			_worldItems[i] = _obj.GetComponent<MainMenuWorldItem>();
		}
        
        Instantiate(Resources.Load(path + "sky"), new Vector3(-1130f,121f,-3547f), Quaternion.Euler(270,0,0));

        GameObject _sObj = (GameObject)Instantiate(Resources.Load(path + "stars"), new Vector3(-375f,1586f,-18484f), Quaternion.identity);

        SingleScript<CameraController>.instance.skyStarsRenderer = _sObj.GetComponent<Renderer>() as MeshRenderer;
        SingleScript<CameraController>.instance.comets = _sObj.transform.GetChild(0).gameObject;
        
    }
	
	private void SetProgress()
	{
		LevelStates[] tmpLevels;
		
		for(Int32 i = 0; i < GameConstants.WORLDS_COUNT; i++)
		{
			_worldItems[i].ConfigureWorld(i);
			
			// The first world gets no prev and the last gets no next.
			_worldItems[i].SetNext((i < (GameConstants.WORLDS_COUNT-1)) ? _worldItems[i+1] : null);
			_worldItems[i].SetPrev((i > 0) ? _worldItems[i-1] : null);
			
			tmpLevels = NonScriptableSingleton<PlayerProfile>.instance[i];

			for(Int32 j = 0; j < tmpLevels.Length; j++)
            {
                LevelState tmpState = tmpLevels[j].levelState;
				Int32 starsCount = tmpLevels[j].gotStars;
                
                _worldItems[i].SetLevelState(j, tmpState, starsCount);
            }
        }
    }

    private void SwitchWorldLevels(bool all = false)
    {
		for(Int32 i = 0; i < GameConstants.WORLDS_COUNT; i++)
            if (all || i != _curWorldNum)
                _worldItems[i].SwitchLevelsOff();
        
    }
};
