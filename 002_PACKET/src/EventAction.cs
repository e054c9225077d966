/// <summary>
/// Vocabulary for scripted stage events. EventActionType and EventIfType pick a category, and the
/// category's own enum names the action or condition within it. Enums without explicit values
/// number their entries from 0 in the order listed. The order of entries is therefore part of their
/// values.
/// </summary>
public enum EventActionArmy
{
	CREATE_IN_AREA,
	CREATE_POSITION,
	DESTROY,
	HP,
	ANIMATION,
	MOVE_TO_AREA,
	MOVE_POSITION
}

public enum EventActionCamera
{
	CHANGE,
	QUAKE,
	MOVE_TO_POSITION,
	COLOR_FULL_VISIBLE
}

public enum EventActionEnemy
{
	MONSTER_SPAWN_ON_LEVEL,
	CREATE_IN_AREA,
	CREATE_COUNT_IN_AREA,
	CREATE_POSITION,
	DESTROY_IN_AREA,
	DESTROY_ALL,
	HP_IN_AREA,
	ANIMATION_IN_AREA,
	MODIFY_AI_IN_AREA,
	RUN_AI_IN_AREA,
	MOVE_TO_AREA,
	MOVE_TO_POSITION,
	ALLOCATE_COUNT,
	SET_TO_AREA,
	SET_TO_POSITION
}

public enum EventActionObj
{
	ACTIVE,
	SET_ANIMATION
}

public enum EventActionProp
{
	CREATE_IN_AREA,
	CREATE_POSITION,
	DESTROY_IN_AREA,
	ANIMATION_IN_AREA,
	MOVE_TO_AREA,
	MOVE_POSITION
}

public enum EventActionStage
{
	CREATE,
	DESTROY,
	MOUNTAIN,
	CLEAR,
	MOVE
}

public enum EventActionString
{
	SHOW_CAPTION,
	TYPING_CAPTION
}

public enum EventActionSystem
{
	FADE_SET,
	FADE_IN,
	FADE_OUT,
	FOG,
	/// <summary>
	/// DELAY is a system action here; EventIfSystem has its own DELAY condition.
	/// </summary>
	DELAY,
	CIRCLE_TOUCH,
	CHANGE_EVENT,
	KEY_ALL_END,
	SHOW_UI,
	SHOW_BOSS_HP,
	CAMERA_IGNORE_ARMY,
	CAMERA_IGNORE_ENEMY,
	SLOW_IGNORE_ARMY,
	SLOW_IGNORE_ENEMY,
	SOUND_BACKGROUND_START,
	SOUND_BACKGROUND_STOP,
	KEY_LOCK,
	ZOOM_LOCK,
	BLEND_WEIGHTS,
	OTHER_EVENT_LOCK,
	QUALITY_SETTINGS,
	GAMEOBJECT
}

/// <summary>
/// PROP is 9 here but 7 in EventIfType, so a shared category name does not mean a shared number.
/// </summary>
public enum EventActionType
{
	NONE = 0,
	STAGE = 1,
	ARMY = 2,
	ENEMY = 3,
	OBJ = 4,
	VARIABLE = 5,
	SYSTEM = 6,
	CAMERA = 7,
	STRING = 8,
	PROP = 9
}

public enum EventActionVariable
{
	SET,
	PLUS,
	MINUS,
	RANDOM
}

public enum EventIfArmy
{
	IN_AREA
}

public enum EventIfEnemy
{
	LEAST_ONE,
	LEAST_ONE_OF_AREA,
	DEATH_ALL,
	DEATH_ALL_OF_AREA,
	HP
}

public enum EventIfObj
{
	EXIST
}

public enum EventIfProp
{
	IS_ANIMATION
}

public enum EventIfStage
{
	START,
	CLEAR,
	REWARD_COMPLETE
}

public enum EventIfSystem
{
	DELAY
}

/// <summary>
/// Same numbers as EventActionType from STAGE (1) to SYSTEM (6); after that the two enums differ.
/// </summary>
public enum EventIfType
{
	NONE = 0,
	STAGE = 1,
	ARMY = 2,
	ENEMY = 3,
	OBJ = 4,
	VARIABLE = 5,
	SYSTEM = 6,
	PROP = 7
}

public enum EventIfVariable
{
	INT,
	VARIABLE
}

/// <summary>
/// PendingParent comes last, so it is 3.
/// </summary>
public enum EventTriggerState
{
	None,
	Pending,
	Active,
	PendingParent
}

public enum EventTriggerType
{
	None,
	FirstEventTrigger,
	NormalEventTrigger
}

/// <summary>
/// LAST follows every variable, so its value (17) is the number of event variables.
/// </summary>
public enum EventVariable
{
	START,
	END,
	ZONE_01,
	ZONE_02,
	ZONE_03,
	CAMERA_01,
	CAMERA_02,
	CAMERA_03,
	COUNT_01,
	COUNT_02,
	COUNT_03,
	TEST_01,
	TEST_02,
	TEST_03,
	RAND_01,
	RAND_02,
	RAND_03,
	LAST
}
