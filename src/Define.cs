public enum BUNNY_TYPE
{
    BUNNY_TYPE_CALVIN = 0,
    BUNNY_TYPE_OTTO = 1,
    BUNNY_TYPE_PEANUT = 2,
    BUNNY_TYPE_DAISY = 3,
    // The first bunny, the one that eats carrots; the code offsets from it.
    BUNNY_TYPE_CARROT = BUNNY_TYPE_CALVIN,
    BUNNY_TYPE_INVALID = 4,
}

public enum EATING_TYPE
{
    EATING_TYPE_CARROT = 0,
    EATING_TYPE_LETTUCE = 1,
    EATING_TYPE_SQUASH = 2,
    EATING_TYPE_FLOWER = 3,
    EATING_TYPE_MUSHROOM = 4,
    EATING_TYPE_EMPTY,
    EATING_TYPE_HOLE,
    EATING_TYPE_INVALID,
}

public enum GRID_TYPE
{
    CARROT = 0,
    LETTUCE,
    SQUASH,
    FLOWER,
    MUSHROOM = 4,
    EMPTY,
    HOLE,
    TUNNEL,
    INVALID,
}

public enum DIR_TYPE
{
    DIR_LEFT = 0,
    DIR_RIGHT = 1,
    DIR_TOP = 2,
    DIR_BOTTOM = 3,
    DIR_INVALID,
}

public enum HOLE_TYPE
{
    // The plain exit hole: GamePanel tests INVALID, Bunny.EnterHole tests BASE.
    HOLE_TYPE_INVALID = 0,
    HOLE_TYPE_BASE = HOLE_TYPE_INVALID,
    // Tunnel pairs: the two holes of a pair share one value.
    HOLE_TYPE_1,
    HOLE_TYPE_2,
    HOLE_TYPE_3,
    HOLE_TYPE_4,
    HOLE_TYPE_5,
}

public enum LevelSelectStatus
{
    LevelSelectStatus_Select,
    LevelSelectStatus_Game,
    LevelSelectStatus_Pause,
    LevelSelectStatus_Warnning,
}
