/*
 * Swaps an Image's sprite for the copy that matches the current language, reloading it by name
 * from Resources on enable and on the OnLanguageChangeFromSettings event. A sprite name is split
 * at '@' into a base name and a suffix: only the base is localized, and the suffix is put back on.
 * The language last applied is cached, so repeat calls in the same language do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationManagerImage : MonoBehaviour
{
    private Image imageComponent;
    private int languageIndex = -1;

    private void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        imageComponent = gameObject.GetComponent<Image>();
    }

    private void OnEnable()
    {
        EventManager.Instance.StartListening("OnLanguageChangeFromSettings", UpdateSprite);
        UpdateSprite();
    }

    private void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }

    private void OnDisable()
    {
        if (AppManager.isQuitting)
        {
            return;
        }

        EventManager.Instance.StopListening("OnLanguageChangeFromSettings", UpdateSprite);
    }

    private void UpdateSprite()
    {
        // languageIndex starts at -1, so the first call always runs; it is recorded only when an
        // Image exists, so a missing Image is checked again on the next call.
        if (Language.Instance.GetLanguage() != languageIndex)
        {
            if (null != imageComponent)
            {
                languageIndex = Language.Instance.GetLanguage();

                if (null != imageComponent.sprite && Language.Instance.Localizable(imageComponent.sprite.name))
                {
                    // Example: the name "title@2" splits into the base "title" and the suffix "2",
                    // and the localized base is then joined back with "@2".
                    string spriteName = imageComponent.sprite.name.Split('@')[0];
                    string spritePackingCount = imageComponent.sprite.name.Split('@')[1];

                    spriteName = Language.Instance.LocalizeFileName(spriteName);

                    // A load happens only when the localized name differs from the current one, so
                    // the sprite already shown is not reloaded; if Resources has no sprite of that
                    // name, the current sprite stays.
                    if (!imageComponent.sprite.name.Equals(spriteName + "@" + spritePackingCount))
                    {
                        Sprite newSprite = Resources.Load<Sprite>(spriteName + "@" + spritePackingCount);
                        if (newSprite)
                        {
                            imageComponent.sprite = newSprite;

                            if (imageComponent.tag.Equals("setnative"))
                            {
                                imageComponent.SetNativeSize();
                            }
                        }
                    }
                }
            }
        }
    }
}
