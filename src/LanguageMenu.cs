/*
 * Language picker screen built on Menu: each public language method highlights its card in the
 * language grid and sets the I2 Localization current language, and on open SetDefaultSelection
 * calls the method matching the current language so its card shows as selected. When
 * CoreSettings.tvOS is set, card highlighting is skipped and only the language is set. The menu
 * tracks whether a language method ran while it was open, logs that in an analytics event when it
 * starts closing, and Back returns to settings.
 */
using UnityEngine;
using GameFramework;

public class LanguageMenu : Menu
{
    private Transform language_grid;
    public GameObject DefaultSelection;
    private bool _changedLanguage;

    private void Awake()
    {
        // The grid path is fixed to the prefab hierarchy; ResetSelected and every language method
        // depend on finding it.
        language_grid = transform.FindChild("Panel/language_scroll/Viewport/languageItems_grid");
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        if (!CoreSettings.tvOS)
        {
            SetDefaultSelection();
        }

		// Focus goes to DefaultSelection on every open, whatever the current language.
		MenuManager.Instance.ChangeSelection(DefaultSelection);
        // Reset after SetDefaultSelection, because the language methods it calls set the flag;
        // only picks made after opening count.
        _changedLanguage = false;
    }

    protected override void OnStartClosing()
    {
        base.OnStartClosing();

        // Logs yes when any language method ran since opening, even one that picked the already
        // current language.
        var p = new System.Collections.Generic.Dictionary<string, string>
        {
            {"language_changes", _changedLanguage ? "yes" : "no"}
        };
        AnalyticsManager.Instance.LogEventWithParameters("menu_settings_language_open", p);
    }

    /// <summary>
    /// Plays the close sound, moves to the settings screen and reports the back signal as handled.
    /// </summary>
    protected override bool OnBackPressed()
    {
        SoundManager.PlaySoundUI("Window_Close");
        MenuManager.Instance.GoToSettings();
        return true;

    }

    /// <summary>
    /// Compares against the same ten names the language methods assign; any other current language
    /// leaves every card's state as it was.
    /// </summary>
    private void SetDefaultSelection()
    {
        if (I2.Loc.LocalizationManager.CurrentLanguage == "English")
        {
            englishLanguage();
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "Russian")
        {
            russianLanguage();
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
        {
            frenchLanguage();
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "Italian")
        {
            italianLanguage();
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "German")
        {
            germanLanguage();
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "Spanish")
        {
            spanishLanguage();
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "Portuguese")
        {
            portugueseLanguage();
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "Japanese")
        {
            japaneseLanguage();
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "Korean")
        {
            koreanLanguage();
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "Chinese")
        {
            chineseLanguage();
        }
    }
    /// <summary>
    /// Clears isSelected on every grid child, so each child needs an Animator.
    /// </summary>
    private void ResetSelected()
    {
        for (int i = 0; i < language_grid.childCount; i++)
        {
            language_grid.GetChild(i).GetComponent<Animator>().SetBool("isSelected", false);
        }
    }
    public void englishLanguage()
    {
        if (!CoreSettings.tvOS)
        {
            ResetSelected();
            // Clearing all cards first keeps exactly one selected, provided every card is a grid
            // child.
            language_grid.FindChild("card_languageItem_uk").GetComponent<Animator>().SetBool("isSelected", true);
        }

        I2.Loc.LocalizationManager.CurrentLanguage = "English";
        _changedLanguage = true;
    }
    /// <summary>
    /// Same pattern as englishLanguage: clear, highlight this language's card by name, then set the
    /// name SetDefaultSelection compares against.
    /// </summary>
    public void russianLanguage()
    {
        if (!CoreSettings.tvOS)
        {
            ResetSelected();
            language_grid.FindChild("card_languageItem_ru").GetComponent<Animator>().SetBool("isSelected", true);
        }
        I2.Loc.LocalizationManager.CurrentLanguage = "Russian";
        _changedLanguage = true;
    }
    public void frenchLanguage()
    {
        if (!CoreSettings.tvOS)
        {
            ResetSelected();
            language_grid.FindChild("card_languageItem_fr").GetComponent<Animator>().SetBool("isSelected", true);
        }

        I2.Loc.LocalizationManager.CurrentLanguage = "French";
        _changedLanguage = true;
    }
    public void italianLanguage()
    {
        if (!CoreSettings.tvOS)
        {
            ResetSelected();
            language_grid.FindChild("card_languageItem_it").GetComponent<Animator>().SetBool("isSelected", true);
        }

        I2.Loc.LocalizationManager.CurrentLanguage = "Italian";
        _changedLanguage = true;
    }
    public void germanLanguage()
    {
        if (!CoreSettings.tvOS)
        {
            ResetSelected();
            language_grid.FindChild("card_languageItem_ge").GetComponent<Animator>().SetBool("isSelected", true);
        }
        I2.Loc.LocalizationManager.CurrentLanguage = "German";
        _changedLanguage = true;
    }
    public void spanishLanguage()
    {
        if (!CoreSettings.tvOS)
        {
            ResetSelected();
            language_grid.FindChild("card_languageItem_es").GetComponent<Animator>().SetBool("isSelected", true);
        }
        I2.Loc.LocalizationManager.CurrentLanguage = "Spanish";
        _changedLanguage = true;
    }
    public void portugueseLanguage()
    {
        if (!CoreSettings.tvOS)
        {
            ResetSelected();
            language_grid.FindChild("card_languageItem_pt").GetComponent<Animator>().SetBool("isSelected", true);
        }
        I2.Loc.LocalizationManager.CurrentLanguage = "Portuguese";
        _changedLanguage = true;
    }
    public void japaneseLanguage()
    {
        if (!CoreSettings.tvOS)
        {
            ResetSelected();
            language_grid.FindChild("card_languageItem_ja").GetComponent<Animator>().SetBool("isSelected", true);
        }
        I2.Loc.LocalizationManager.CurrentLanguage = "Japanese";
        _changedLanguage = true;
    }

    public void koreanLanguage()
    {
        if (!CoreSettings.tvOS)
        {
            ResetSelected();
            language_grid.FindChild("card_languageItem_ko").GetComponent<Animator>().SetBool("isSelected", true);
        }
        I2.Loc.LocalizationManager.CurrentLanguage = "Korean";
        _changedLanguage = true;
    }

    public void chineseLanguage()
    {
        if (!CoreSettings.tvOS)
        {
            ResetSelected();
            language_grid.FindChild("card_languageItem_ch").GetComponent<Animator>().SetBool("isSelected", true);
        }
        I2.Loc.LocalizationManager.CurrentLanguage = "Chinese";
        _changedLanguage = true;
    }
}
