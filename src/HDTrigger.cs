using UnityEngine;
using UnityEngine.UI;

// attach this script to any GameObject with an Image component (eg., Button, Toggle, UI Slot)

public class HDTrigger : MonoBehaviour
{
	/// <summary>
	/// Static, so listeners hear every HDTrigger instance. It is raised after each Start pass even
	/// if nothing was swapped.
	/// </summary>
	public static event HDTriggerAction onHDTriggerExecute;
	public delegate void HDTriggerAction();

	// public data
	public bool lookInChildren;
	public bool lookInAtlasVault;

	/// <summary>
	/// "$" in a sprite name marks the non-controller art. It is switched to "#" only while a
	/// controller is cached as present.
	/// </summary>
	private const string controllerOffChar = "$";
	private const string controllerOnChar = "#";

	/// <summary>
	/// "%" is removed from the name before lookup. For example, "icon%" resolves to "icon@HD".
	/// </summary>
	private const string thumbnailChar = "%";

	// game loop functions
	void Start()
	{
		// The suffix is chosen once at Start. Every resource looked up ends in "@HD" or "@SD".
		if(QualityIndex.Instance.HDEnabled())
		{
			SetQuality("HD");
		}
		else
		{
			SetQuality("SD");
		}

		if(null != onHDTriggerExecute)
		{
			onHDTriggerExecute();
		}

	} // Start()


	// private functions
	private bool ControllerFile(string _str)
	{
		// With no controller, a "$" name on its own does not trigger a swap.
		if(FeatureSet.SupportsControllersCached())
		{
			return(_str.Contains(controllerOffChar));
		}
		return(false);
	}

	private string ControllerFileName(string _str)
	{
		if(FeatureSet.SupportsControllersCached())
		{
			if(_str.Contains(controllerOffChar))
			{
				return(_str.Replace(controllerOffChar,controllerOnChar));
			}	
		}
		return(_str);
	}

	private bool ThumbnailFile(string _str)
	{
		return(_str.Contains(thumbnailChar));
	}

	private string ThumbnailFileName(string _str)
	{
		if(_str.Contains(thumbnailChar))
		{
			return(_str.Replace(thumbnailChar,string.Empty));
		}	
		return(_str);
	}


	// public functions
	public void SetQuality(string suffix)
	{
		// find all of the images
		Image[] pImages;
		// FindObjectsOfType returns only active objects, so inactive UI anywhere in the scene is
		// left untouched.
		if(!lookInChildren)
		{
			pImages = GameObject.FindObjectsOfType<Image>();
		}
		else
		{
			// GetComponentsInChildren includes this object but skips inactive children.
			pImages = this.gameObject.GetComponentsInChildren<Image>();
		}

		// A sprite is swapped when it has an "@" tag other than the target suffix, is localizable,
		// or carries a controller or thumbnail marker. A plain name with none of these stays as it
		// is.
		for(int i=0;i<pImages.Length;i++)
		{
			// make sure the image has a sprite
			if(null != pImages[i].sprite)
			{
				// check for this element to be HD-ified
				if((pImages[i].sprite.name.Contains("@") && !pImages[i].sprite.name.Contains("@" + suffix)) || (Language.Instance.Localizable(pImages[i].sprite.name)) || ControllerFile(pImages[i].sprite.name) || ThumbnailFile(pImages[i].sprite.name))
				{
					//strip off the suffix
					string resourceName = pImages[i].sprite.name.Split('@')[0];
					// The order is: cut at the first "@", localize, apply the controller swap,
					// drop "%", then append the suffix. With a controller, HD on and the name
					// unchanged by localizing, "btn$%@SD" becomes "btn#@HD".
					resourceName = Language.Instance.LocalizeFileName(resourceName);
					resourceName = ControllerFileName(resourceName);
					resourceName = ThumbnailFileName(resourceName);
					resourceName += "@" + suffix;

					// make sure that the resource exists
					Sprite newImg = Resources.Load<Sprite>(resourceName);
					// Resources is tried first. The atlas vault is only a fallback, and only when
					// lookInAtlasVault is set.
					if(null == newImg)
					{
						if((lookInAtlasVault)&&(HDAtlasVault.IsAvailable()))
						{
							newImg = HDAtlasVault.Instance.GetSprite(resourceName);
						}
					}
					// If neither source has the sprite, the current one is kept.
					if(newImg)
					{
						pImages[i].sprite = newImg;

						// make sure the tag reflects any information about it's size being native
						if(pImages[i].tag.Equals("setnative"))
						{
							// Only images tagged "setnative" resize to the new sprite's pixel
							// size. All others keep their rect.
							pImages[i].SetNativeSize();
						}
					}
				}
			}
		} // images

		// find all of the toggles
		Toggle[] pToggles;
		if(!lookInChildren)
		{
			pToggles = GameObject.FindObjectsOfType<Toggle>();
		}
		else
		{
			pToggles = this.gameObject.GetComponentsInChildren<Toggle>();
		}

		for(int i=0;i<pToggles.Length;i++)
		{
			// SpriteState is a struct. Edits go to this copy and must be assigned back to the
			// component or they are lost.
			SpriteState ss = pToggles[i].spriteState;
			
			// make sure the image has a sprite
			if(null != ss.pressedSprite)
			{
				// check for this element to be HD-ified
				if((ss.pressedSprite.name.Contains("@") && !ss.pressedSprite.name.Contains("@" + suffix)) || (Language.Instance.Localizable(ss.pressedSprite.name)) || ControllerFile(ss.pressedSprite.name) || ThumbnailFile(ss.pressedSprite.name))
				{
					//strip off the suffix
					string resourceName = ss.pressedSprite.name.Split('@')[0];
					resourceName = Language.Instance.LocalizeFileName(resourceName);
					resourceName = ControllerFileName(resourceName);
					resourceName = ThumbnailFileName(resourceName);
					resourceName += "@" + suffix;

					// make sure that the resource exists
					Sprite newImg = Resources.Load<Sprite>(resourceName);
					if(null == newImg)
					{
						if((lookInAtlasVault)&&(HDAtlasVault.IsAvailable()))
						{
							newImg = HDAtlasVault.Instance.GetSprite(resourceName);
						}
					}
					if(newImg)
					{
						ss.pressedSprite = newImg;
						// ss keeps earlier edits, so each assignment also carries the states
						// already swapped for this toggle.
						pToggles[i].spriteState = ss;
					}
				}
			}
			
			// make sure the image has a sprite
			if(null != ss.highlightedSprite)
			{
				// check for this element to be HD-ified
				if((ss.highlightedSprite.name.Contains("@") && !ss.highlightedSprite.name.Contains("@" + suffix)) || (Language.Instance.Localizable(ss.highlightedSprite.name)) || ControllerFile(ss.highlightedSprite.name) || ThumbnailFile(ss.highlightedSprite.name))
				{
					//strip off the suffix
					string resourceName = ss.highlightedSprite.name.Split('@')[0];
					resourceName = Language.Instance.LocalizeFileName(resourceName);
					resourceName = ControllerFileName(resourceName);
					resourceName = ThumbnailFileName(resourceName);
					resourceName += "@" + suffix;
					
					// make sure that the resource exists
					Sprite newImg = Resources.Load<Sprite>(resourceName);
					if(null == newImg)
					{
						if((lookInAtlasVault)&&(HDAtlasVault.IsAvailable()))
						{
							newImg = HDAtlasVault.Instance.GetSprite(resourceName);
						}
					}
					if(newImg)
					{
						ss.highlightedSprite = newImg;
						pToggles[i].spriteState = ss;
					}
				}
			}
			
			// make sure the image has a sprite
			if(null != ss.disabledSprite)
			{
				// check for this element to be HD-ified
				if((ss.disabledSprite.name.Contains("@") && !ss.disabledSprite.name.Contains("@" + suffix)) || (Language.Instance.Localizable(ss.disabledSprite.name)) || ControllerFile(ss.disabledSprite.name) || ThumbnailFile(ss.disabledSprite.name))
				{
					//strip off the suffix
					string resourceName = ss.disabledSprite.name.Split('@')[0];
					resourceName = Language.Instance.LocalizeFileName(resourceName);
					resourceName = ControllerFileName(resourceName);
					resourceName = ThumbnailFileName(resourceName);
					resourceName += "@" + suffix;
					
					// make sure that the resource exists
					Sprite newImg = Resources.Load<Sprite>(resourceName);
					if(null == newImg)
					{
						if((lookInAtlasVault)&&(HDAtlasVault.IsAvailable()))
						{
							newImg = HDAtlasVault.Instance.GetSprite(resourceName);
						}
					}
					if(newImg)
					{
						ss.disabledSprite = newImg;
						pToggles[i].spriteState = ss;
					}
				}
			}
		} // toggles

		// find all of the buttons
		Button[] pButtons;
		if(!lookInChildren)
		{
			pButtons = GameObject.FindObjectsOfType<Button>();
		}
		else
		{
			pButtons = this.gameObject.GetComponentsInChildren<Button>();
		}
		
		for(int i=0;i<pButtons.Length;i++)
		{
			SpriteState ss = pButtons[i].spriteState;
			
			// make sure the image has a sprite
			if(null != ss.pressedSprite)
			{
				// check for this element to be HD-ified
				if((ss.pressedSprite.name.Contains("@") && !ss.pressedSprite.name.Contains("@" + suffix)) || (Language.Instance.Localizable(ss.pressedSprite.name)) || ControllerFile(ss.pressedSprite.name) || ThumbnailFile(ss.pressedSprite.name))
				{
					//strip off the suffix
					string resourceName = ss.pressedSprite.name.Split('@')[0];
					resourceName = Language.Instance.LocalizeFileName(resourceName);
					resourceName = ControllerFileName(resourceName);
					resourceName = ThumbnailFileName(resourceName);
					resourceName += "@" + suffix;
					
					// make sure that the resource exists
					Sprite newImg = Resources.Load<Sprite>(resourceName);
					if(null == newImg)
					{
						if((lookInAtlasVault)&&(HDAtlasVault.IsAvailable()))
						{
							newImg = HDAtlasVault.Instance.GetSprite(resourceName);
						}
					}
					if(newImg)
					{
						ss.pressedSprite = newImg;
						// Same copy-and-assign rule as for toggles.
						pButtons[i].spriteState = ss;
					}
				}
			}
			
			// make sure the image has a sprite
			if(null != ss.highlightedSprite)
			{
				// check for this element to be HD-ified
				if((ss.highlightedSprite.name.Contains("@") && !ss.highlightedSprite.name.Contains("@" + suffix)) || (Language.Instance.Localizable(ss.highlightedSprite.name)) || ControllerFile(ss.highlightedSprite.name) || ThumbnailFile(ss.highlightedSprite.name))
				{
					//strip off the suffix
					string resourceName = ss.highlightedSprite.name.Split('@')[0];
					resourceName = Language.Instance.LocalizeFileName(resourceName);
					resourceName = ControllerFileName(resourceName);
					resourceName = ThumbnailFileName(resourceName);
					resourceName += "@" + suffix;
					
					// make sure that the resource exists
					Sprite newImg = Resources.Load<Sprite>(resourceName);
					if(null == newImg)
					{
						if((lookInAtlasVault)&&(HDAtlasVault.IsAvailable()))
						{
							newImg = HDAtlasVault.Instance.GetSprite(resourceName);
						}
					}
					if(newImg)
					{
						ss.highlightedSprite = newImg;
						pButtons[i].spriteState = ss;
					}
				}
			}
			
			// make sure the image has a sprite
			if(null != ss.disabledSprite)
			{
				// check for this element to be HD-ified
				if((ss.disabledSprite.name.Contains("@") && !ss.disabledSprite.name.Contains("@" + suffix)) || (Language.Instance.Localizable(ss.disabledSprite.name)) || ControllerFile(ss.disabledSprite.name) || ThumbnailFile(ss.disabledSprite.name))
				{
					//strip off the suffix
					string resourceName = ss.disabledSprite.name.Split('@')[0];
					resourceName = Language.Instance.LocalizeFileName(resourceName);
					resourceName = ControllerFileName(resourceName);
					resourceName = ThumbnailFileName(resourceName);
					resourceName += "@" + suffix;
					
					// make sure that the resource exists
					Sprite newImg = Resources.Load<Sprite>(resourceName);
					if(null == newImg)
					{
						if((lookInAtlasVault)&&(HDAtlasVault.IsAvailable()))
						{
							newImg = HDAtlasVault.Instance.GetSprite(resourceName);
						}
					}
					if(newImg)
					{
						ss.disabledSprite = newImg;
						pButtons[i].spriteState = ss;
					}
				}
			}
		} // buttons


		// World-space sprites follow the same naming rules as the UI images.
		SpriteRenderer[] pSpriteRenderers;
		if(!lookInChildren)
		{
			pSpriteRenderers = GameObject.FindObjectsOfType<SpriteRenderer>();
		}
		else
		{
			pSpriteRenderers = this.gameObject.GetComponentsInChildren<SpriteRenderer>();
		}
		
		for(int i=0;i<pSpriteRenderers.Length;i++)
		{
			// make sure the image has a sprite
			if(null != pSpriteRenderers[i].sprite)
			{
				// check for this element to be HD-ified
				if((pSpriteRenderers[i].sprite.name.Contains("@") && !pSpriteRenderers[i].sprite.name.Contains("@" + suffix)) || (Language.Instance.Localizable(pSpriteRenderers[i].sprite.name)) || ControllerFile(pSpriteRenderers[i].sprite.name) || ThumbnailFile(pSpriteRenderers[i].sprite.name))
				{
					//strip off the suffix
					string resourceName = pSpriteRenderers[i].sprite.name.Split('@')[0];
					resourceName = Language.Instance.LocalizeFileName(resourceName);
					resourceName = ControllerFileName(resourceName);
					resourceName = ThumbnailFileName(resourceName);
					resourceName += "@" + suffix;
					
					// make sure that the resource exists
					Sprite newImg = Resources.Load<Sprite>(resourceName);
					if(null == newImg)
					{
						if((lookInAtlasVault)&&(HDAtlasVault.IsAvailable()))
						{
							newImg = HDAtlasVault.Instance.GetSprite(resourceName);
						}
					}
					if(newImg)
					{
						pSpriteRenderers[i].sprite = newImg;
					}
				}
			}
		} // sprite renderers


	} // SetQuality()

} // class HDTrigger
