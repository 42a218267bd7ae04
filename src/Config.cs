/*
 * Copies inspector settings into static members on Awake, so other code can read them without a
 * reference to this component. It also derives screen-dependent values and a colour palette from
 * the main camera. The statics keep their default values until Awake has run. GetColor recomputes
 * every shade from Camera.main's background colour on each call, so changing that colour changes
 * all shades.
 */
using System;
using UnityEngine;

public class Config : MonoBehaviour
{
    public bool enableIntro;
    public bool enableAudio;
    public bool loadEmptyLevelInEditMode;
    public float winAnimationInitialDelay;
    public bool photoMode;
    public bool incrementTickPitch;

    /// <summary>
    /// Design-time distance that Awake scales by screen height to produce TouchOffset.
    /// </summary>
    public float verticalTouchOffset;

    /// <summary>
    /// User-facing status messages for level sharing and for account connection.
    /// </summary>
    public const string MessageUnlockTiles = "Unlock at least one tile and then play to share your level";
    public const string MessageTweeting = "Tweeting level...";
    public const string MessageTweetDone = "Level tweeted successfully";
    public const string MessageTweetFailed = "Level tweeting failed";
    public const string MessageFetchTweetFailed = "Levels could not be fetched from Twitter";
    public const string MessageLoginDone = "Twitter connected successfully";
    public const string MessageLoginFailed = "Twitter login failed";
    public const string MessageLogoutDone = "Twitter disconnected successfully";

    /// <summary>
    /// Inspector values that Awake copies into NumberOfLevelsBetweenAds and Ads.
    /// </summary>
    public int numberOfLevelsBetweenAds;
    public AdSource ads;
    public enum AdSource
    {
        None,
        Unity,
        AdColony,
        All,
    }

    #region Static members

    /// <summary>
    /// Set only in Awake, since the private setters stop other classes from changing them. The
    /// plain static fields below can be reassigned from anywhere.
    /// </summary>
    public static bool SmallScreen { get; private set; }
    public static float AspectRatio { get; private set; }
    public static Vector3 TouchOffset { get; private set; }
    public static bool EnableIntro;
    public static bool EnableAudio;
    public static bool LoadEmptyLevelInEditMode;
    public static float WinAnimationInitialDelay;
    public static bool PhotoMode;
    public static bool IncrementTickPitch;
    public static int NumberOfLevelsBetweenAds { get; private set; }
    public static AdSource Ads { get; private set; }
    public static float VerticalTouchOffset { get; set; }

    #endregion

    void Awake()
    {
        EnableIntro = enableIntro;
        EnableAudio = enableAudio;
        WinAnimationInitialDelay = winAnimationInitialDelay;
        LoadEmptyLevelInEditMode = loadEmptyLevelInEditMode;
        // IsRunningOnSmallScreen returns true, so SmallScreen is always true and TouchOffset
        // always takes the scaled branch below.
        SmallScreen = IsRunningOnSmallScreen();
        // Reads Camera.main, so a main camera must exist when Awake runs or reading its aspect
        // throws.
        AspectRatio = GetAspectRatio();
        PhotoMode = photoMode;
        IncrementTickPitch = incrementTickPitch;

        // The offset is scaled relative to a 750-pixel-tall screen: with verticalTouchOffset 20
        // and Screen.height 1500 the result is (0, 40, 0).
        TouchOffset = SmallScreen ? new Vector3(0, verticalTouchOffset * (Screen.height / 750f), 0) : Vector3.zero;
        NumberOfLevelsBetweenAds = numberOfLevelsBetweenAds;
        Ads = ads;
    }

    /// <summary>
    /// Light shades add white, and Dark shades multiply each channel by Color.gray (0.5) times a
    /// factor. For example, 1.85 gives a multiplier of 0.925.
    /// </summary>
    public static Color GetColor(Colors color)
    {
        Color c;
                
        switch (color)
        {
            case Colors.Base:
                c = Camera.main.backgroundColor;
                break;
            case Colors.Light1:
                // Adding Color.white * 0.1 also adds 0.1 to alpha: background (0.2, 0.4, 0.6, 1)
                // becomes (0.3, 0.5, 0.7, 1.1) before the alpha clamp.
                c = Camera.main.backgroundColor + Color.white * 0.1f;
                break;
            case Colors.Light2:
                c = Camera.main.backgroundColor + Color.white * 0.4f;
                break;
            case Colors.Dark1:
                // Color.gray has alpha 1, so the scaled gray also multiplies alpha by 1.85, and
                // the clamp below brings it back to 1.
                c = Camera.main.backgroundColor * (Color.gray * 1.85f);
                break;
            case Colors.Dark2:
                c = Camera.main.backgroundColor * (Color.gray * 1.9f);
                break;
            case Colors.Dark3:
                c = Camera.main.backgroundColor * (Color.gray * 1.7f);
                break;

            default:
                // Reached only for values outside the six named members, such as a cast integer.
                throw new NotImplementedException();
        }

        // Keep alpha within the valid range
        c = new Color(c.r, c.g, c.b, Mathf.Clamp(c.a, 0, 1));
        return c;
    }
    
    static bool IsRunningOnSmallScreen()
    {
        return true;
    }

    static float GetAspectRatio ()
    {
        return Camera.main.aspect;
    }

    public enum Colors
    {
        Base,
        Light1,
        Light2,
        Dark1,
        Dark2,
        Dark3,
    }
}
