/*
 * Credits screen: each activation fills the text with the localized credits and the app version,
 * clears the UI selection and scrolls to the top, and back returns to settings. On tvOS, Update
 * scrolls the text each frame from the remote's vertical axis while the Credits screen is current.
 */
using GameFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreditsMenu : Menu
{
    public ScrollRect scroll;
    public float sensativity;

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset, so this fills in the
    /// child scroll view and a sensitivity of 1.
    /// </summary>
    void Reset()
    {
        scroll = GetComponentInChildren<ScrollRect>();
        sensativity = 1;
    }

    protected override void OnActivated()
    {
        base.OnActivated();
        LoadCredits();
        MenuManager.Instance.ChangeSelection(null);
        AnalyticsManager.Instance.LogEvent("menu_settings_about_open");
        // A vertical normalized position of 1 is the top of the content.
        scroll.verticalNormalizedPosition = 1;
    }

    protected override bool OnBackPressed()
    {
        SoundManager.PlaySoundUI("Window_Close");
        MenuManager.Instance.GoToSettings();
        return true;
    }
    
    public void LoadCredits()
    {
        TextMeshProUGUI creditsText = transform.Find("Panel/scrollText/ViewPort/creditsText").GetComponent<TextMeshProUGUI>();
        string version = Application.version;
        // The localized string is a format string whose {0} receives the app version.
        creditsText.text = string.Format(I2.Loc.ScriptLocalization.Get("credits_text"), version);
    }

	void Update()
	{
		if (!CoreSettings.tvOS)
		{
			return;
		}
		MenuManager.Screens curScreen = MenuManager.Instance.GetCurrentScreen();
		if (curScreen != MenuManager.Screens.Credits)
		{
			return;
		}
		
		float height = scroll.content.rect.height;
		float direction = InterfaceAppleTV.GetVerticalAxis();
		
		// Dividing by the content height turns axis times sensitivity per second into a normalized
		// step; axis 1, sensitivity 1, a 0.02 s frame and 2000-unit content move 0.00001, and the
		// clamp keeps the position within 0..1.
		float delta = direction * sensativity * Time.deltaTime/height;
        scroll.verticalNormalizedPosition = Mathf.Clamp01(scroll.verticalNormalizedPosition + delta);
    }
}
