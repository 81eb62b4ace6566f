/*
 * Holds per-map camera tuning. When the scene loads during an ActualGame, Awake picks a minimum
 * zoom distance for the current platform and exact screen size. It then hands that value and every
 * other field to the game's player camera in one SetParameters call. Nothing is set if no
 * ActualGame exists when Awake runs, so GameIF.GetGame must already return the game by then.
 */
using UnityEngine;

public class MapParameters
    : MonoBehaviour
{
    /// <summary>
    /// These fields are public so each map scene can override them in the inspector. They are read
    /// only once, in Awake, so later edits are not passed on by this script.
    /// </summary>
    public float trackSpeedH = 5;
    public float trackSpeedV = 3;
    
    public float trackSpeedDezoom = 3;
    public float trackSpeedZoom = 0.35f;
    /// <summary>
    /// Minimum zoom for each target resolution; minZ_default is used when the platform and screen
    /// size match none of the listed cases.
    /// </summary>
    public float minZ_default = 16;
    public float minZ_iPhone_480x320 = 16;
    public float minZ_iPad_1024x768 = 16;
    public float minZ_webBuild_800x600 = 16;
    public float minZ_android_480x320 = 2;
    public float minZ_android_800x480 = 16;
    public float minZ_android_854x480 = 16;
    public float minZ_android_1024x600 = 16;
    
    public float maxZ = 50;

    public float mapBorderX_overview = 8;
    public float mapBorderUp_overview = 3;
    public float mapBorderDown_overview = 5;
    public float mapBorderX_tracking = 8;
    public float mapBorderUp_tracking = 3;
    public float mapBorderDown_tracking = 5;
    public float rabbitBorderX = 0.2f;
    public float rabbitBorderUp = 0.2f;
    public float rabbitBorderDown = 0.2f;
    
    // Use this for initialization
	void Awake()
	{
        GameIF game = GameIF.GetGame();
        if(game != null && game is ActualGame)
        {
            // Resolution matching is exact. A 480x320 screen on Android uses minZ_android_480x320
            // (2 by default). The same size on a platform that is neither iPhone nor Android falls
            // to the last branch and uses minZ_iPhone_480x320 (16).
            float minZ = minZ_default;

            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if(Screen.width == 480 && Screen.height == 320)
                {
                    minZ = minZ_iPhone_480x320;
                }
                else if(Screen.width == 1024 && Screen.height == 768)
                {
                    minZ = minZ_iPad_1024x768;
                }
            }
            else if(Application.platform == RuntimePlatform.Android)
            {
                if(Screen.width == 480 && Screen.height == 320)
                {
                    minZ = minZ_android_480x320;
                }
                else if(Screen.width == 800 && Screen.height == 480)
                {
                    minZ = minZ_android_800x480;
                }
                else if(Screen.width == 854 && Screen.height == 480)
                {
                    minZ = minZ_android_854x480;
                }
                else if(Screen.width == 1024 && Screen.height == 600)
                {
                    minZ = minZ_android_1024x600;
                }
            }
            else
            {
                // Every platform other than iPhone and Android, the editor included, lands here.
                // It checks the web size plus all the mobile sizes, so running at a mobile
                // resolution elsewhere picks up that resolution's value.
                if(Screen.width == 800 && Screen.height == 600)
                {
                    minZ = minZ_webBuild_800x600;
                }
                else if(Screen.width == 480 && Screen.height == 320)
                {
                    minZ = minZ_iPhone_480x320;
                }
                else if(Screen.width == 1024 && Screen.height == 768)
                {
                    minZ = minZ_iPad_1024x768;
                }
                else if(Screen.width == 800 && Screen.height == 480)
                {
                    minZ = minZ_android_800x480;
                }
                else if(Screen.width == 854 && Screen.height == 480)
                {
                    minZ = minZ_android_854x480;
                }
                else if(Screen.width == 1024 && Screen.height == 600)
                {
                    minZ = minZ_android_1024x600;
                }
            }
            
            // playerCamera must be assigned on the game. SetParameters takes every value by
            // position, so the argument order here must match its parameter list.
            GameCameraScript camera = (game as ActualGame).playerCamera;
            camera.SetParameters(trackSpeedH, trackSpeedV, trackSpeedDezoom, trackSpeedZoom,
                minZ, maxZ, 
                mapBorderX_overview, mapBorderUp_overview, mapBorderDown_overview,
                mapBorderX_tracking, mapBorderUp_tracking, mapBorderDown_tracking,
                rabbitBorderX, rabbitBorderUp, rabbitBorderDown);
        }
    }
}
