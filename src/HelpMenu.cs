/*
 * Runs the help screen reached from settings. Opening it logs an event and scrolls to the top, and
 * back returns to settings. On tvOS, Update scrolls the list from the remote's vertical axis while
 * Help is the current screen.
 */
using GameFramework;
using UnityEngine;
using UnityEngine.UI;

public class HelpMenu : Menu
{
    [SerializeField]
    private GameObject[] _objectsToDisableOnAndroidTV;
    [SerializeField]
    private GameObject[] _objectsToEnableOnAndroidTV;

    public ScrollRect scroll;
    public float sensativity;

    public void Awake()
    {
    }

    /// <summary>
    /// Editor defaults applied when the component is added or reset.
    /// </summary>
    void Reset()
    {
        scroll = GetComponentInChildren<ScrollRect>();
        sensativity = 1f;
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        MenuManager.Instance.ChangeSelection(null);
        AnalyticsManager.Instance.LogEvent("menu_settings_help_open");

        // 1 is the top of the scroll range.
        scroll.verticalNormalizedPosition = 1;
    }

    protected override bool OnBackPressed()
    {
        SoundManager.PlaySoundUI("Window_Close");
        MenuManager.Instance.GoToSettings();
        return true;
    }

    void Update()
    {
        if (!CoreSettings.tvOS)
        {
            return;
        }

        MenuManager.Screens curScreen = MenuManager.Instance.GetCurrentScreen();
        if (curScreen != MenuManager.Screens.Help)
        {
            return;
        }
        
        float content_length = scroll.content.rect.height;
        float axis = InterfaceAppleTV.GetVerticalAxis();
        // Dividing by content height keeps scroll speed roughly constant in content pixels
        // whatever the content length. Example: axis 1, sensitivity 1, a 0.02 s frame and content
        // 2000 high give a move of 0.00001.
        float move = axis * sensativity * Time.deltaTime / content_length;
        scroll.verticalNormalizedPosition = Mathf.Clamp01(scroll.verticalNormalizedPosition + move);
    }
}
