// Stand-in for the TV remote's interface: a selection goes to the event system; the remote's axis
// reads 0, as no remote is attached here.
using UnityEngine;
using UnityEngine.EventSystems;

public class InterfaceAppleTV
{
    static InterfaceAppleTV _instance;

    public static InterfaceAppleTV Instance
    {
        get { return _instance ?? (_instance = new InterfaceAppleTV()); }
    }

    public static float GetVerticalAxis() { return 0f; }

    /// <summary>The remote's menu button is not here, so there is nothing to let quit.</summary>
    public void SetCanQuit(bool canQuit) { }

    public void SetSelection(GameObject selection)
    {
        if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(selection);
    }
}
