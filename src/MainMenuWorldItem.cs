/*
 * One world on the main-menu map. It instantiates its level markers at the transforms under the
 * Levels child of its model. It places flies on reached levels whose fly is not yet harvested, and
 * it applies level states from the manager. It also exposes camera data (bounds and two positions
 * at the world's x) and switches its effects, sun and level markers as the current world changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MainMenuWorldItem : CustomBehaviour
{
    private MainMenuLevelItem[] _levelItems;
    
    private List<Transform> _levelItemsRoots = new List<Transform>();

    public Transform modelTransfom;
    public GameObject mainSun;
	public QualityHelper qHelper;
	public GameObject disObject;
	public MeshRenderer[] fadeRenderrer;
	
	//prop
	public MainMenuLevelItem this[int index] { get { return _levelItems[index]; } }
	public MainMenuLevelItem[] levelItems { get { return _levelItems; } }
	public Int32 number { get; private set; }
	public MainMenuWorldItem next { get; private set; }
	public MainMenuWorldItem prev { get; private set; }
	public CameraBounds bounds { get; private set; }
	public Vector3 remoteness 
	{
		get 
		{ 
			// Same x as the world with z 1133, against z 550 for proximity.
			return new Vector3(transform.position.x, 0, 1133f);
		} 
	}
	public Vector3 proximity  
	{ 
		get 
		{ 
			return new Vector3(transform.position.x, 0, 550f);
		} 
	}
	
	public Int32 openedLevel { get; private set; }
	
	//init
	private void Awake()
	{
		// Bounds are centred on the world's x: left is 237 more and right is 237 less, with top
		// 170 and bottom -150.
		bounds = new CameraBounds
		{
			left = transform.position.x + 237f,
			right = transform.position.x - 237f,
			top = 170F,
			bottom = -150f
		};
	}
	//public
	public void SetNext(MainMenuWorldItem nextWorld)
	{
		next = nextWorld;
	}
	
	public void SetPrev(MainMenuWorldItem prevWorld)
	{
		prev = prevWorld;
	}
	
	//private
	private void ParseWorld()
	{
		Transform _lvls = modelTransfom.FindChild("Levels");
        
		// Roots are kept in child order, and CreateLevels takes the i-th root for level i, so
		// Levels needs at least LEVELS_COUNT_ON_WORLD children.
		foreach(Transform tr in _lvls)
		{
			_levelItemsRoots.Add(tr);
		}
    }
	
	private void CreateLevels()
	{
		_levelItems = new MainMenuLevelItem[GameConstants.LEVELS_COUNT_ON_WORLD];
		
		string path = MainMenuManager.GetPath();
		
		for(int i=0;i<GameConstants.LEVELS_COUNT_ON_WORLD;i++)
        {
			string _name = "LevelItem_" + (i+1);
			Vector3 _pos = _levelItemsRoots[i].position;
			 
			GameObject _obj = (GameObject)GameObject.Instantiate(Resources.Load(path + "level"), _pos, Quaternion.identity);
			_levelItems[i] = _obj.GetComponent<MainMenuLevelItem>();
			_levelItems[i].name = _name;
			_levelItems[i].transform.parent = _levelItemsRoots[i];
			
			if (NonScriptableSingleton<PlayerProfile>.instance[number][i].levelState != LevelState.UNAVAILABLE && !NonScriptableSingleton<PlayerProfile>.instance[number][i].flyHarvested)
			{
				GameObject _fly = GameObject.Instantiate(Resources.Load("Prefabs/Fly"), _pos, Quaternion.identity) as GameObject;
				
				// The fly is parented to the level item, so it is shown and hidden with it.
				_fly.transform.parent = _levelItems[i].transform;
            }
        }
    }

    public void ConfigureWorld(int wNumber)
	{
        // number is set first because CreateLevels reads this world's profile entries through it.
        number = wNumber;
		
		ParseWorld();
        CreateLevels();
		
        // A full world shows the sun only while no world has just been completed, and keeps its
        // Light preset instead of Dark.
        mainSun.SetActive(PlayerProfile.IsWorldFull(wNumber) && CSCompleteWorld.worldCompleted == OpenWorld.NONE);

        if (PlayerProfile.IsWorldFull(wNumber))
            qHelper.enabledPreset.Find("Dark").gameObject.SetActive(false);
        else
            qHelper.enabledPreset.Find("Light").gameObject.SetActive(false);
    }
	
    public void SetLevelState(int levelNum, LevelState state, int starsCount)
    {
        if (_levelItems[levelNum] != null)
        {
            _levelItems[levelNum].SetLevelState(state, number, levelNum);
			_levelItems[levelNum].SetStarsCount(starsCount);
			
			if (state != LevelState.UNAVAILABLE)
			{
				if(state == LevelState.OPENED)
				{
					// SetProgress feeds levels in rising order, so openedLevel ends as the highest
					// OPENED index.
					openedLevel = levelNum;
				}

				_levelItems[levelNum].SetLevelNameGUI((levelNum+1).ToString());
			}
            else
            {
				_levelItems[levelNum].levelInfo.SetActive(false);
            }
        }
    }
	
    public void SwitchLevelsOn()
    {
		for(int i=0;i<GameConstants.LEVELS_COUNT_ON_WORLD;i++)
		{
			// Only reached levels get their collider and info back, whereas SwitchLevelsOff turns
			// off every level.
			if(NonScriptableSingleton<PlayerProfile>.instance[number][i].levelState != LevelState.UNAVAILABLE)
			{
				_levelItems[i].collider.enabled = true;
				_levelItems[i].levelInfo.SetActive(true);
			}
		}
    }
    
    public void SwitchLevelsOff()
    {
		for(int i=0;i<GameConstants.LEVELS_COUNT_ON_WORLD;i++)
		{
			_levelItems[i].collider.enabled = false;
			_levelItems[i].levelInfo.SetActive(false);
		}
    }

    public void SwitchParticles(Boolean val)
    {
        qHelper.enabledPreset.gameObject.SetActive(val);
        // The sun comes back only where ConfigureWorld shows it.
        mainSun.SetActive(val && PlayerProfile.IsWorldFull(number) && CSCompleteWorld.worldCompleted == OpenWorld.NONE);
        for(Int32 i=0;i<GameConstants.LEVELS_COUNT_ON_WORLD;i++)
        {
            _levelItems[i].gameObject.SetActive(val);
        }
	}
	
	public void SetStuffFade(float value)
	{
		for(int i = 0; i < fadeRenderrer.Length; i++)
		{
			// Setting sharedMaterial changes the material itself, so every renderer using it fades
			// too.
			fadeRenderrer[i].sharedMaterial.SetFloat("_Val", value);
		}
		
	}
};
