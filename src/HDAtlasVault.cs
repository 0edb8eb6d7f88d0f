/*
 * Keeps a name-to-sprite index of HD atlases for lookups that miss Resources.Load. Awake fills it
 * only when QualityIndex reports HD enabled, loading every sprite under each path in hdAtlases.
 * GetSprite then returns sprites by name.
 */
using UnityEngine;
using System.Collections.Generic;


public class HDAtlasVault : MonoBehaviour
{
	// singleton accessor
	private static HDAtlasVault instance;
	public static bool IsAvailable()
	{
		return (null != HDAtlasVault.Instance);
	}
	public static HDAtlasVault Instance
	{
		get
		{
			if(!instance)
			{
				instance = FindObjectOfType(typeof(HDAtlasVault)) as HDAtlasVault;
				
				if (!instance)
				{			
					Utils.LogMagenta("There needs to be one active HDAtlasVault script on a GameObject in your scene.",true);
				}
			}
			
			return instance;
		}
	}

	// public data
	public string[] hdAtlases;

	private Dictionary<string,Sprite> dictSprites = new Dictionary<string, Sprite>();

	// game loop functions
	void Awake()
	{
		if(QualityIndex.Instance.HDEnabled())
		{
			LoadResources();
		}
		
	} // Awake()

	// --------------------------------------------------

		
	private void LoadResources()
	{
		for(int j=0;j<hdAtlases.Length;j++)
		{
			Sprite[] pSprites = Resources.LoadAll<Sprite>(hdAtlases[j]);
			if(null != pSprites)
			{
				for(int i=0;i<pSprites.Length;i++)
				{
					// Dictionary.Add throws on a repeated key, so sprite names must be unique
					// across all the listed atlases.
					dictSprites.Add(pSprites[i].name,pSprites[i]);
				}
			}
			else
			{
				Utils.LogRed("HDAtlasVault - LoadResources() could not load atlas sprite - " + hdAtlases[j],true);
			}
		}

	} // LoadResources()
	
	public Sprite GetSprite(string _spriteName)
	{
		// An unknown name, or an empty index left when HD was off, logs the name and returns null.
		if((dictSprites.Count == 0) || (!dictSprites.ContainsKey(_spriteName)))
		{
			Utils.LogRed("HDAtlasVault - GetSprite() could not load sprite - " + _spriteName,true);
			return null;
		}
		else
		{
			return dictSprites[_spriteName];
		}
		
	} // GetSprite()

	private void OnDestroy()
	{
		dictSprites.Clear();
	}
	
} // class HDAtlasVault
