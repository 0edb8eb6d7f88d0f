/*
 * Answers static feature queries from a fixed distribution channel, constant platform flags and a
 * few runtime probes. GetFeatureSetCode packs eleven of these answers into a string, one letter
 * per feature, in upper case when the feature is on. Controller detection scans joystick names and
 * keeps its result in a tri-state cache, which SupportsControllersCached reads and
 * RecheckControllersSupport clears. Ads, notifications and cross-platform sync defer to their own
 * wrappers.
 */
using UnityEngine;

public class FeatureSet 
{
	/// <summary>
	/// Assigned only here, so every channel check in this class currently sees Alawar.
	/// </summary>
	private static DistributionChannel distributionChannel = DistributionChannel.Alawar;
	private static DistributionChannelLogo distributionChannelLogo;

	/// <summary>
	/// A value of -1 means not yet checked, 0 means no controller was found and 1 means at least
	/// one was found.
	/// </summary>
	private static int controllerSupportCached = -1;

	/// <summary>
	/// True for the fourteen channels listed, Unknown included, and false for any other channel.
	/// </summary>
	public static bool CensoringOptionAvailable()
	{
		if(DistributionChannel.Steam == distributionChannel)
		{
			return true;
		}
		if(DistributionChannel.Google == distributionChannel)
		{
			return true;
		}
		if(DistributionChannel.Amazon == distributionChannel)
		{
			return true;
		}
		if(DistributionChannel.Samsung == distributionChannel)
		{
			return true;
		}
		if(DistributionChannel.Tizen == distributionChannel)
		{
			return true;
		}
		if(DistributionChannel.MyPlayCity == distributionChannel)
		{
			return true;
		}
		if(DistributionChannel.Alawar == distributionChannel)
		{
			return true;
		}
		if(DistributionChannel.WildTangent == distributionChannel)
		{
			return true;
		}
		if(DistributionChannel.GameHouse == distributionChannel)
		{
			return true;
		}
		if(DistributionChannel.Nevosoft == distributionChannel)
		{
			return true;
		}
		if(DistributionChannel.iWin == distributionChannel)
		{
			return true;
		}
		if(DistributionChannel.Intenium == distributionChannel)
		{
			return true;
		}
		if(DistributionChannel.HumbleStore == distributionChannel)
		{
			return true;
		}
		if(DistributionChannel.Unknown == distributionChannel)
		{
			return true;
		}
		 
		return false;
	}

	public static bool CensoringOptionDefaultIsOff()
	{
		return false;
	}

	public static DistributionChannelLogo GetDistributionChannelLogo()
	{
		return distributionChannelLogo;
	}

	/// <summary>
	/// False for the seven channels below and true for every other, so with Alawar set, extras are
	/// off.
	/// </summary>
	public static bool ExtrasAvailable()
	{
		if(DistributionChannel.Alawar == distributionChannel)
		{
			return false;
		}
		if(DistributionChannel.iWin == distributionChannel)
		{
			return false;
		}
		if(DistributionChannel.GameHouse == distributionChannel)
		{
			return false;
		}
		if(DistributionChannel.Intenium == distributionChannel)
		{
			return false;
		}
		if(DistributionChannel.Nevosoft == distributionChannel)
		{
			return false;
		}
		if(DistributionChannel.BigFishGames == distributionChannel)
		{
			return false;
		}
		if(DistributionChannel.MyPlayCity == distributionChannel)
		{
			return false;
		}
		return true;
	}

	public static bool CanSkipDialogue()
	{
		return true;
	}

	public static bool FullHistoryAvailable()
	{
		return true;
	}

	/// <summary>
	/// The letter order is fixed as L M S J F U P C N Y A. With the constants here the code starts
	/// with "LmS" and has "f", "u", "p" and "c" in the fifth to eighth places, while J, N, Y and A
	/// depend on runtime checks.
	/// </summary>
	public static string GetFeatureSetCode()
	{
		string sRet = string.Empty;
		if(LargeScreen())
		{
			sRet += "L";
		}
		else
		{
			sRet += "l";
		}

		if(MobilePlatform())
		{
			sRet += "M";
		}
		else
		{
			sRet += "m";
		}

		if(SupportsScrolling())
		{
			sRet += "S";
		}
		else
		{
			sRet += "s";
		}

		// Calls the uncached check, so building the code also refreshes the controller cache.
		if(SupportsControllers())
		{
			sRet += "J";
		}
		else
		{
			sRet += "j";
		}

		if(FreeToPlay())
		{
			sRet += "F";
		}
		else
		{
			sRet += "f";
		}

		if(FreeToPlayIsUnlocked())
		{
			sRet += "U";
		}
		else
		{
			sRet += "u";
		}

		if(FreeToPlayIsAdFree())
		{
			sRet += "P";
		}
		else
		{
			sRet += "p";
		}

		if(CloudAvailable())
		{
			sRet += "C";
		}
		else
		{
			sRet += "c";
		}

		if(NotificationsAvailable())
		{
			sRet += "N";
		}
		else
		{
			sRet += "n";
		}

		if(CrossPlatformSyncAvailable())
		{
			sRet += "Y";
		}
		else
		{
			sRet += "y";
		}

		if(AdsAvailable())
		{
			sRet += "A";
		}
		else
		{
			sRet += "a";
		}

		return sRet;
	}

	public static bool IsOpenGLRenderer()
	{
		// Treats the two OpenGL ES versions, OpenGLCore and OpenGL2 as OpenGL, and every other
		// device type returns false.
		if(UnityEngine.Rendering.GraphicsDeviceType.OpenGLES2 == SystemInfo.graphicsDeviceType)
		{
			return true;
		}
		if(UnityEngine.Rendering.GraphicsDeviceType.OpenGLES3 == SystemInfo.graphicsDeviceType)
		{
			return true;
		}
		if(UnityEngine.Rendering.GraphicsDeviceType.OpenGLCore == SystemInfo.graphicsDeviceType)
		{
			return true;
		}
		if(UnityEngine.Rendering.GraphicsDeviceType.OpenGL2 == SystemInfo.graphicsDeviceType)
		{
			return true;
		}
		return false;
	}

	public static bool LargeScreen()
	{
		return true;
	}

	public static bool MobilePlatform()
	{
		return false;
	}

	public static bool StandalonePlatform()
	{
        return true;
	}

	public static bool SupportsScrolling()
	{
		return true;
	}

	public static bool SupportsControllersCached()
	{
		// A negative cache runs the full check, which also stores 0 or 1 for later calls.
		if(0 > controllerSupportCached)
		{
			return SupportsControllers();
		}
		return (1 == controllerSupportCached);
	}

	public static void RecheckControllersSupport()
	{
		controllerSupportCached = -1;
	}

	private static bool SupportsControllers()
	{
		controllerSupportCached = 0;
		// Only a non-empty name counts, so an array holding nothing but empty strings leaves the
		// result at 0.
		if(null != Input.GetJoystickNames())
		{
			if(0 < Input.GetJoystickNames().Length)
			{
				string[] joystickNames = Input.GetJoystickNames();
				for(int i=0;i<joystickNames.Length;i++)
				{
					if(0 < joystickNames[i].Length)
					{
						controllerSupportCached = 1;
						break;
					}
				}
			}
		}
		return (1 == controllerSupportCached);
	}

	public static bool FreeToPlay()
	{
		return false;	
	}

	public static bool FreeToPlayIsUnlocked()
	{
		return false;
	}

	public static bool FreeToPlayIsAdFree()
	{
		return false;
	}

	public static bool AdsAvailable()
	{
		return AdsWrapper.FeatureAvailable();
	}

	/// <summary>
	/// Goes through FacebookManager.Instance, so that singleton must be reachable when this is
	/// called.
	/// </summary>
	public static bool CrossPlatformSyncAvailable()
	{
		return FacebookManager.Instance.FeatureAvailable();
	}

	public static bool CloudAvailable()
	{
		return false;
	}

	public static bool NotificationsAvailable()
	{
		return NotificationsWrapper.FeatureAvailable();
	}

} // class FeatureSet
