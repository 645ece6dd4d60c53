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

    bool _canQuit;

    public static float GetVerticalAxis() { return 0f; }

    public void SetCanQuit(bool canQuit) { _canQuit = canQuit; }

    public void SetSelection(GameObject selection)
    {
        if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(selection);
    }
}
