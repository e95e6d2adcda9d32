/*
 * One level marker on a main-menu world. It shows the model for its LevelState and builds up to
 * three star objects under named roots. A touch that begins on it and ends without movement
 * becomes a level choice. If the world is available, the level scene loads with a fade; if it is
 * locked, the unlock popup opens.
 */
using UnityEngine;

public class MainMenuLevelItem : InputListener 
{
	private const int MAX_STAR_COUNT = 3;
	
	public static GameObject selector;
	public GameObject starItemPrefab;
	public TextMesh textMesh;
	public GameObject levelInfo;
	public GameObject[] stateModels;
	public Animation anim;
	
	private LevelState _levelState;

	private int _worldId;
	private int _levelId;
	private bool _isTouched;
	private int _stars;
	
	//prop
	public LevelState levelState { get { return _levelState; } }
	
    //init
    private void Awake() 
	{
		SingleScript<InputManager>.instance.TouchEnded_Event += TouchEndedHandler;
	}
	
	//public
	public void SetLevelNameGUI(string name)
	{
		textMesh.text = name;
	}

	public void SetLevelState(LevelState state , int world , int level)
	{
		_levelState = state;
		_worldId = world;
		_levelId = level;
		
		// stateModels is indexed by the LevelState value, so it follows the enum's order.
		stateModels[(int)state].SetActive(true);

        if (state == LevelState.OPENED)
            anim.Play();
    }
	
	public void SetStarsCount(int count)
	{
		// Only counts from 0 to 3 that differ from the current one do anything; since _stars
		// starts at 0, a first call with 0 is skipped.
		if(count >= 0 && count <= MAX_STAR_COUNT && count != _stars)
		{
			_stars = count;
			
			Transform _world = transform.parent;
				
			for(int i = 0; i < MAX_STAR_COUNT; i++)
			{
				// Star roots are children of the parent, named after it plus _S01, _S02 and _S03.
				// With count 2, S01 and S02 get a star if empty, and S03 loses its star if it has
				// one.
				string _starName = _world.name + "_S" + (i + 1).ToString("00");
				Transform _tr = _world.FindChild(_starName);
				
				if(_tr != null)
				{
					if(i < count && _tr.childCount == 0)
					{
						GameObject _star = (GameObject)Instantiate(starItemPrefab , _tr.position , _tr.rotation);
						_star.name = _tr.name + "_StarItem";
						_star.transform.parent = _tr;
					}
					else if(i >= count && _tr.childCount != 0)
					{
						Transform _obj = _tr.GetChild(0);
						Destroy(_obj.gameObject);
					}
				}
				else
					Debug.LogError("Can't fing star root: " + _starName + ", " + _worldId);
			}
		}
	}
	
	public int GetStarsCount()
	{
		return _stars;
	}
	
	protected override void onTouchBegan(iPhoneTouch t, RaycastHit hitInfo, bool isReallyTouched = true)
	{
		_isTouched = isReallyTouched;
	}

	private void TouchEndedHandler(iPhoneTouch t)
	{
		if(_isTouched)
		{
			if(!SingleScript<CameraController>.instance.loadingForbidden && !SingleScript<InputManager>.instance.hasMoved)
				OnLevelItemPressed();
		}
		
		// The flag is cleared on every touch end, so only a touch that began on this item counts.
		_isTouched = false;
	}
	
	private void ShooseLevelstuff()
	{
        SingleScript<MenuGUI>.instance.Hide();
		SingleScript<InputManager>.instance.SetEnable(false);
		SingleScript<CameraController>.instance.UnloadWithFade(SceneType.LEVEL);
		
		SoundManager.PlaySound(this,"LevelSel",false);
		SoundManager.StopMusic("Epic",true);
    }
	
	private void OnLevelItemPressed()
	{
		if(PlayerProfile.IsWorldAvailable(_worldId))
		{
			if(_levelState != LevelState.UNAVAILABLE)
			{
				NonScriptableSingleton<PlayerProfile>.instance.SetCurrentLevel(_worldId,_levelId);
				ShooseLevelstuff();
			}
		}
		else
		{
			NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.UNLOCK);
		}
    }
}
