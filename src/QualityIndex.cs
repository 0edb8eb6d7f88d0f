using UnityEngine;

/// <summary>
/// The graphics quality the game runs at, and whether HD art is used. This is a desktop build with
/// no per-device table, so the quality is High.
/// </summary>
public class QualityIndex
{
    /// <summary>
    /// Screens whose shorter side is above this many pixels get the HD art.
    /// </summary>
    private const int HD_MIN_SCREEN_SIDE = 1080;

    private static QualityIndex instance;
    private QualityIndexType index = QualityIndexType.High;
    private bool hdFrozen = false;
    private bool hdMode = false;

    public static QualityIndex Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new QualityIndex();
            }

            return instance;
        }
    }

    public void Foo()
    {

    }

    public QualityIndexType GetIndex()
    {
        return index;
    }

    /// <summary>
    /// The quality's name in lower case, for example "high", matched against Unity's quality level
    /// names.
    /// </summary>
    public string GetIndexAsString()
    {
        return index.ToString().ToLower();
    }

    public int GetQualityIndexCount()
    {
        return System.Enum.GetValues(typeof(QualityIndexType)).Length;
    }

    /// <summary>
    /// High and Ultra get the full shaders, the same split as the full and optimized skybox cameras.
    /// </summary>
    public ShaderTierType GetShaderTier()
    {
        if (index == QualityIndexType.High || index == QualityIndexType.Ultra)
        {
            return ShaderTierType.Full;
        }

        return ShaderTierType.Optimized;
    }

    /// <summary>
    /// Follows the screen size until FreezeHDMode, then keeps the frozen answer.
    /// </summary>
    public bool HDEnabled()
    {
        if (hdFrozen)
        {
            return hdMode;
        }

        return ScreenWantsHD();
    }

    /// <summary>
    /// Fixes the HD answer for the rest of the run, so that art loaded before the main scene
    /// matches art loaded in it even if the window changes size. Later calls keep the first answer.
    /// </summary>
    public void FreezeHDMode()
    {
        if (!hdFrozen)
        {
            hdMode = ScreenWantsHD();
            hdFrozen = true;
        }
    }

    public float GetAspectRatio()
    {
        return Screen.width / (float)Screen.height;
    }

    private bool ScreenWantsHD()
    {
        return System.Math.Min(Screen.width, Screen.height) > HD_MIN_SCREEN_SIDE;
    }
}
