/*
 * Holds shared tuning constants and UI colors read across the game. The const values are fixed at
 * compile time, while the static Color and float fields can be reassigned at runtime.
 */
using UnityEngine;

public class Parameters
{
    public static Color ERROR_MESSAGE_COLOR = Color.red;

    public const string MASTER_SERVER_GAME_NAME = "BloodyBunnies";
    public const int DEFAULT_LOCAL_COUNT = 1;
    public const int DEFAULT_GUEST_COUNT = 3;
    /// <summary>
    /// In seconds; MultiStreamer drops rabbit updates whose age, measured against Network.time,
    /// exceeds this.
    /// </summary>
    public const float TOO_OLD_PACKAGE = 0.1f;
    /// <summary>
    /// GOpt.SERVER_PORT is a separate preference key name, not this value.
    /// </summary>
    public const int SERVER_PORT = 25001;
    public const int DEFAULT_KILL_COUNT = 10;
    public const int DEFAULT_GAME_DURATION = 3;//In minutes
    public const int DEFAULT_DM_BOT_COUNT = 2;
    public const int DEFAULT_CH_BOT_COUNT = 2;
    public const int DEFAULT_BOT_LEVEL = 1;
    public const int MAX_PLAYER_COUNT = 6;
    public const float CARROT_RESPAWN_DELAY = 0.3f;
    public const float ERROR_MESSAGE_DURATION = 3f;
    public const int TIME_DISPLAY_TRESHOLD = 45;
    public const int TIME_DISPLAY_TRESHOLD_RED = 15;
    public const float BACK_TO_MENU_DELAY = 0.5f;
    public const float ACHIEVEMENT_DISPLAY_DELAY = 2;
    public const float LOG_MESSAGE_DURATION = 5;

    /// <summary>
    /// Each UI state has a fill color, an outline color and a blend amount; the active fill and the
    /// active icon use the same color value.
    /// </summary>
    public static Color colorText = new Color(0.5f, 0.5f, 0.5f);
    public static Color colorTextOutline = new Color(0, 0, 0);
    public static float colorBlendText = 1f;

    public static Color colorInactive = Color.white;
    public static Color colorInactiveOutline = Color.black;
    public static float colorBlendInactive = 1;

    public static Color colorActive = new Color(1, 0.4745098f, 0);
    public static Color colorActiveOutline = Color.black;
    public static float colorBlendActive = 0;

    public static Color colorDisabled = new Color(0.73333335f, 0.65882355f, 0.6156863f);
    public static Color colorDisabledOutline = new Color(1, 1, 1);
    public static float colorBlendDisabled = 0.5f;

    public static Color colorIconActive = new Color(1, 0.4745098f, 0);
    public static Color colorIconInactive = Color.white;
    public static float colorBlendIcon = 0.5f;
}
