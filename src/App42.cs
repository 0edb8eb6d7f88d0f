/*
 * Serves as the scene-wide entry point to the App42 request layer: one MonoBehaviour found lazily
 * by Instance, initialized once and kept across scene loads. Request kinds travel as
 * App42RequestType and are turned into payload names by two converters that must mirror each
 * other. SetGenericData stamps a JSON payload with the version, save ids, save data and fixed
 * fields. The busy checks report customCodeSemaphore.
 */
using System;
using UnityEngine;

using App42_SimpleJSON;
using DG.Tweening;

public class App42 : MonoBehaviour
{
	//
	// Private members.
	//
	
	private static App42			instance;	
	/// <summary>
	/// Set by Initialize, so that Awake and the Instance getter run initialization only once,
	/// whichever of them comes first.
	/// </summary>
	private bool					isInitialized;
	
	//
	// Custom code mechanism.
	//
	
	private bool					customCodeSemaphore = false;
	private App42OperationCode		app42OperationCode;
    public string                 appVersion = "0.9.806";
    private App42RequestType          lastRequestType;

	//

	private App42Environment app42Environment = App42Environment.Shared;
	private App42Environment newApp42Environment = App42Environment.Shared;

	//
	//
	// Public Interface 
	//
	//
	//
	// Avaiable properties.
	//
	
	public static App42 Instance
	{
		// Unity's overloaded bool test treats a destroyed component as missing, so the scene is
		// searched again. With no App42 in the scene, a message is logged and null is returned on
		// every access.
		get
		{
			if( !instance )
			{
				instance = FindObjectOfType( typeof( App42  ) ) as App42 ;
				
				if( !instance )
				{
					Utils.LogMagenta("There needs to be one active App42 script on a GameObject in your scene.");
				}
				else if( !instance.isInitialized )
				{
					// Covers a lookup that happens before this component's Awake has run, so the
					// instance is initialized before it is returned.
					instance.Initialize(true);
				}
			}
			return instance;
		}
	}	

	//
	//
	
	public static bool IsAvailable()
	{
		if( null == Instance )
			return false;
		return true;
	}
	
	//
	// UnityEvents.
	//
	
	void Awake()
	{	
		if( !isInitialized )
				Initialize(true);

		DontDestroyOnLoad(gameObject);
	}
	
	private void CheckApp42EnvironmentChange()
	{
	}
		
	//
	// Private tools and methods.
	//

	private void Initialize( bool checkApp42Environment )
	{
	    isInitialized = true;
	}
	
	//
	// Public methods.
	//

	public App42OperationCode GetApp42OperationCode()
	{
		return app42OperationCode;
	}

    public static string App42RequestTypeToString(App42RequestType requestType)
    {
        // Each case must match a string in StringToApp42RequestType so values round-trip, e.g.
        // SyncSilent -> "syncSilent" -> SyncSilent.
        switch (requestType)
        {

		case App42RequestType.Register:
            return "register";

        case App42RequestType.Validate:
            return "validate";

        case App42RequestType.AdKey:
            return "adKey";

        case App42RequestType.TimeKey:
            return "timeKey"; 

        case App42RequestType.TimeKeySilent:
            return "timeKeySilent";

		case App42RequestType.ChangeOwner:
			return "changeOwner";

		case App42RequestType.SyncSilent:
			return "syncSilent";

		case App42RequestType.SignIn:
			return "signIn";

        case App42RequestType.PriceCut:
            return "priceCut";
        }

		// Reached for None and for any value without a case. The resulting "none" has no match in
		// StringToApp42RequestType, which maps it back to None.
		Utils.LogBlue("App42RequestTypeToString() unknown value.");

        return "none";
    }

    public static App42RequestType StringToApp42RequestType(string requestType)
    {
        // CompareTo is case-sensitive, so "Register" falls through to None. A null string throws
        // at this first check.
        if (requestType.CompareTo("register") == 0)
        {
            return App42RequestType.Register;
        }

        if (requestType.CompareTo("validate") == 0)
        {
            return App42RequestType.Validate;
        }

        if (requestType.CompareTo("adKey") == 0)
        {
            return App42RequestType.AdKey;
        }

        if (requestType.CompareTo("timeKey") == 0)
        {
            return App42RequestType.TimeKey;
        }

        if (requestType.CompareTo("timeKeySilent") == 0)
        {
            return App42RequestType.TimeKeySilent;
        }

		if (requestType.CompareTo("changeOwner") == 0)
		{
			return App42RequestType.ChangeOwner;
		}

		if (requestType.CompareTo("syncSilent") == 0)
		{
			return App42RequestType.SyncSilent;
		}

		if (requestType.CompareTo("signIn") == 0)
		{
			return App42RequestType.SignIn;
		}

        if (requestType.CompareTo("priceCut") == 0)
        {
            return App42RequestType.PriceCut;
        }
		
		Utils.LogBlue("StringToApp42RequestType() unknown value.");

        return App42RequestType.None;
    }

    public OsName GetOsName()
    {
        return OsName.osWin;
    }

    public void SetGenericData(JSONClass jsonIn)
    {
        // Overwrites these keys in the caller's object and leaves other keys untouched. The os
        // field is always "osWin", because GetOsName returns a fixed value.
        jsonIn["version"]       = appVersion;
        jsonIn["userId"]        = Save.Persistent.userId;
        jsonIn["ownerId"]       = Save.Persistent.ownerId;
        jsonIn["saveData"]      = Save.Persistent.GetSaveDataAsJSONObject();
        jsonIn["businessModel"] = "free";
        jsonIn["mm"]            = "paid";
        jsonIn["os"]            = GetOsName().ToString();
    }

	//

	public void ForceIRVReverification()
	{
	}

	//

	public bool IsBusy()
	{
		return customCodeSemaphore;
	}

	//

	public bool IsBusyOrNoNetwork()
	{
		// Also reports busy when the network is not verified, so a caller can gate a request with
		// this one check.
		if( customCodeSemaphore || false == Utils.NetVerified() )
		{
			return true;
		}

		return false;
	}
	
	public void RunCustomCode(App42RequestType _requestType, JSONClass _payload = null, int _repeatOnExceptionTimes = 1, string _requestId = null)
	{
	}

	public void RunCustomCodeEmailLogs(string str)
	{
	}
}
