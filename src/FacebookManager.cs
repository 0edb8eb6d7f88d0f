/*
 * A scene singleton that is found lazily with FindObjectOfType and kept alive across scene loads.
 * Its query methods return null or false.
 */
using UnityEngine;
using App42_SimpleJSON;

public class FacebookManager : MonoBehaviour
{
    public static FacebookManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(FacebookManager)) as FacebookManager;

                if (!instance)
                {
                    Utils.LogMagenta("There needs to be one active FacebookManager script on a GameObject in your scene.");
                }
            }

            return instance;
        }
    }

    private static FacebookManager instance;

    /// <summary>
    /// IsAvailable goes through Instance, so every call made while no such object exists logs the
    /// warning again.
    /// </summary>
    public static bool IsAvailable()
    {
        if (null == Instance)
        {
            return false;
        }

        return true;
    }

    void Awake()
    {
        // Persisting the GameObject keeps the cached instance valid after scene changes.
        DontDestroyOnLoad(gameObject);
    }

    public string GetFacebookUserId()
    {
        return null;
    }

	public void LogIn()
	{

    }

    public void LogOut()
    {

    }

    public bool IsLoggedIn()
    {
        return false;
    }

    public bool FeatureAvailable()
    {
        return false;
    }

    private void OnHideUnity(bool isGameShown)
    {

	}
}
