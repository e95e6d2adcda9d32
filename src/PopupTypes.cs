/*
 * Enums for popup kinds, sound and settings options, and fail popup reasons. PopupManager loads
 * each popup prefab by its PopupTypes member name, so renaming a member breaks that load.
 */
using UnityEngine;

public enum PopupTypes
{
	MAIN_MENU,
	SCORE,
	SETTINGS,
	PAUSE,
	RESTRICT,
	UNLOCK,
	ACHIEVMENT,
	CREDITS,
	LEVELS,
	MAIN_MENU_SHOP,
	SHOP,
    BUY,
    GET,
	RATE_US,
	NICE,
	RING,
    PURCHASE_SUCCESS,
    LOADING_WHEEL,
    ACHIEVMENTS,
    G_PLUS,
    FAIL,
    COMPLETE,
    COMPLETE_GAME,
    FIREFLY,
    WIN,
    LANGUAGE,
    EXIT
};

public enum EnumSounds
{
	NONE,
	ALL,
	MUSIC,
	SOUNDS
}

//SubPopups
public enum CheckType
{
	SOUNDS,
	MUSIC,
	BEACHES,
	VIBRO
};

public enum FailPopupTypes
{
    PAY,
    BUY,
    INET,
    SERV,
    FB,
    TWITTER,
    G_P
}
