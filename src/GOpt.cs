/*
 * Holds string constants that name saved options and their possible values, and each constant's
 * text equals its own name. The shown code uses UPGRADED and GORE as PlayerPrefs keys, and it
 * checks only whether such a key exists, not what it holds.
 */
using UnityEngine;

public class GOpt
{
    /// <summary>
    /// Key for the selected game mode; the GAME_MODE_* constants further down share its prefix.
    /// </summary>
    public const string GAME_MODE = "GAME_MODE";

    /// <summary>
    /// Keys for custom-game settings. The DM and CH variants keep separate time limits, bot counts
    /// and bot levels for each mode, while the kill count has only a DM form.
    /// </summary>
    public const string CUSTOM_GAME_MODE = "CUSTOM_GAME_MODE";
    public const string CUSTOM_PUBLIC_GAME = "CUSTOM_PUBLIC_GAME";
    public const string CUSTOM_DM_TIME_LIMIT = "CUSTOM_DM_TIME_LIMIT";
    public const string CUSTOM_CH_TIME_LIMIT = "CUSTOM_CH_TIME_LIMIT";
    public const string CUSTOM_DM_KILL_COUNT = "CUSTOM_DM_KILL_COUNT";
    public const string CUSTOM_DM_BOT_COUNT = "CUSTOM_DM_BOT_COUNT";
    public const string CUSTOM_CH_BOT_COUNT = "CUSTOM_CH_BOT_COUNT";
    public const string CUSTOM_DM_BOT_LEVEL = "CUSTOM_DM_BOT_LEVEL";
    public const string CUSTOM_CH_BOT_LEVEL = "CUSTOM_CH_BOT_LEVEL";
    public const string CUSTOM_LOCAL_COUNT = "CUSTOM_LOCAL_COUNT";
    public const string CUSTOM_GUEST_COUNT = "CUSTOM_GUEST_COUNT";

    public const string LANGUAGE = "LANGUAGE";
    public const string MAP = "MAP";
    public const string MUSIC = "MUSIC";
    public const string FX_SOUND = "FX_SOUND";
    /// <summary>
    /// MyTapjoy checks only whether this key exists, not its value, to decide when its menu ad and
    /// banner timer may run.
    /// </summary>
    public const string GORE = "GORE";
    public const string CONTROLS = "CONTROLS";
    public const string SERVER_IP = "SERVER_IP";
    public const string NAME_FILTER = "NAME_FILTER";
    public const string SERVER_PORT = "SERVER_PORT";

    public const string CARROT_FILTER_ON = "CARROT_FILTER_ON";
    public const string DEATHMATCH_FILTER_ON = "DEATHMATCH_FILTER_ON";

    public const string USER_PROFILE_NAME = "USER_PROFILE_NAME";

    /// <summary>
    /// MyTapjoy.DoUpgrade stores 1 under this key, and MyTapjoy treats the key's presence alone as
    /// the upgraded state.
    /// </summary>
    public const string UPGRADED = "UPGRADED";
    public const string INGAME_NOTIFICATION = "INGAME_NOTIFICATION";
    
    public const string GAME_MODE_CUSTOM = "GAME_MODE_CUSTOM";
    public const string GAME_MODE_DEATHMATCH = "GAME_MODE_DEATHMATCH";
    public const string GAME_MODE_CARROTHUNT = "GAME_MODE_CARROTHUNT";
    public const string GAME_MODE_SURVIVAL = "GAME_MODE_SURVIVAL";
    
    public const string PLAYER_COUNT_ONE = "PLAYER_COUNT_ONE";
    public const string PLAYER_COUNT_TWO = "PLAYER_COUNT_TWO";
    public const string PLAYER_COUNT_ONLINE = "PLAYER_COUNT_ONLINE";
    
    public const string LANGUAGE_ENGLISH = "LANGUAGE_ENGLISH";
    
    public const string MAP_SPRING = "MAP_SPRING";
    public const string MAP_SUMMER = "MAP_SUMMER";
    public const string MAP_FALL = "MAP_FALL";
    public const string MAP_WINTER = "MAP_WINTER";
    
    public const string CONTROLS_ARROWS_LEFT = "CONTROLS_ARROWS_LEFT";
    public const string CONTROLS_JOYSTICK = "CONTROLS_JOYSTICK";
    

    
}
