/*
 * Awake must run before any other call, because it sets Instance and caches the panel's children
 * and the progress Image, found by path. The other methods only switch those objects on or off or
 * set the bar's fill.
 */
using Boosters;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game booster panel under "Group": the last bought booster's helper and the rocket-ready
/// bar.
/// </summary>
public class BoostHelpers : MonoBehaviour
{
    public static BoostHelpers Instance;

    private GameObject _group;
    private GameObject _regenHelper;
    private GameObject _shieldHelper;
    private GameObject _dashHelper;
    private Image _rocketProgress;

    public void Awake()
    {
        Instance = this;
        _group = transform.FindChild("Group").gameObject;
        _regenHelper = transform.FindChild("Group/regenHelper").gameObject;
        _shieldHelper = transform.FindChild("Group/shieldHelper").gameObject;
        _dashHelper = transform.FindChild("Group/dashHelper").gameObject;
        _rocketProgress = transform.FindChild("Group/rocketHelper/rocketHelperProgress").GetComponent<Image>();
    }

    public void ShowBoosterHelp()
    {
        _group.SetActive(true);
    }

    public void HideBoosterHelp()
    {
        _group.SetActive(false);
    }

    /// <summary>
    /// Each helper is on only when the name matches it, so at most one shows; RapidReload matches
    /// none of them, which hides all three.
    /// </summary>
    public void SetBoosterLast(BoosterManager.BoosterName name)
    {
        _regenHelper.SetActive(name == BoosterManager.BoosterName.Regeneration);
        _shieldHelper.SetActive(name == BoosterManager.BoosterName.StrongShield);
        _dashHelper.SetActive(name == BoosterManager.BoosterName.DeadlyDash);
    }

    public void SetRocketTimer(float progress)
    {
        // Image clamps fillAmount to 0..1, so 0.25 fills a quarter of a Filled image and 1.5 fills
        // it all.
        _rocketProgress.fillAmount = progress;
    }
}
