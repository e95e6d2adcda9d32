/// <summary>
/// INACTIVE is 0 and every later state is above it: callers test `state > 0` for "has activated".
/// </summary>
public enum LevelObjectState
{
    INACTIVE = 0,
    ACTIVATED
}

/// <summary>
/// The names form achievement ids ("Ach" + type), so they must not change.
/// </summary>
public enum LevelObjectTypes
{
    UNKNOWN,
    BUD,
    BURN_OBSTACLE,
    BUTTON,
    COLLECTOR,
    COMPLEX_TARGET,
    CONSTRUCTION,
    CRYSTAL,
    DARK_LENS,
    DOOR,
    FRAGMENT,
    GLASS,
    HOARDER,
    ICE_LENS,
    LENS,
    TRANSPARENT_AGGREGATOR
}

/// <summary>
/// Indexes the colour-variant prefab arrays by (int), so the order is fixed. WHITE is the plain beam.
/// </summary>
public enum BeamColor
{
    WHITE,
    COLOR1,
    COLOR2
}

public enum BeamIntensity
{
    NORMAL,
    FAT
}

/// <summary>
/// CLASSIC is another name of NORMAL, the ordinary colourable beam.
/// </summary>
public enum BeamType
{
    NORMAL,
    ICE,
    DARK,
    CLASSIC = NORMAL
}

/// <summary>
/// Indexes SelectionProxy.selectors by (int), so the order is fixed.
/// </summary>
public enum ControlType
{
    STATIC,
    MOVING,
    TELEPORTATION,
    ROTATING
}

public enum ActionType
{
    FIXABLE,
    UNFIXABLE,
    TRANSPARENT
}

public enum AnimPlayMode
{
    FORWARD,
    REVERSE
}
