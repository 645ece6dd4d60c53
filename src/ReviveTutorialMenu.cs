/*
 * Shows the revive explanation during the tutorial and passes the revive payment to
 * GameManager.PayTutorial. While the tutorial runs, any tap-to-jump or swipe-to-dash hint already
 * shown is hidden when this menu opens. It is shown again when the menu begins closing, so those
 * hints are hidden only while the menu is up.
 */
using UnityEngine;
using UnityEngine.UI;
using GameFramework;

public class ReviveTutorialMenu : Menu
{
    public GameObject DefaultSelection;

    protected override void OnActivated()
    {
        base.OnActivated();
        MenuManager.Instance.ChangeSelection(DefaultSelection);
        if (Tutorial.Instance.IsTutorialNow())
        {
            if (Tutorial.Instance.ShownTapToJump)
            {
                MenuManager.Instance.HideTapToJumpTutorial();
            }

            if (Tutorial.Instance.ShownSwipeToDash)
            {
                MenuManager.Instance.HideSwipeToDashTutorial();
            }
        }
    }

    protected override void OnStartClosing()
    {
        base.OnStartClosing();
        if (Tutorial.Instance.IsTutorialNow())
        {
            if (Tutorial.Instance.ShownTapToJump)
            {
                // Restores the same hints that OnActivated hid, under the same checks.
                MenuManager.Instance.ShowTapToJumpTutorial();
            }

            if (Tutorial.Instance.ShownSwipeToDash)
            {
                MenuManager.Instance.ShowSwipeToDashTutorial();
            }
        }
    }

    public void ClickOnRevive()
    {
        SoundManager.PlaySoundUI("Button_Press");
        GameManager.Instance.PayTutorial();
    }
}
