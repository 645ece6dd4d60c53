/*
 * Shows the player's level and the progress toward the next level, recomputed every frame from the
 * stored experience through ExperienceHelper.
 */
using StoreData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExperienceMenu : MonoBehaviour
{
    #region Fields

    [SerializeField] private Image ExperienceBar;
    [SerializeField] private TextMeshProUGUI LevelText;
    private ExperienceHelper expHelper;

    #endregion

    #region UnityMethods

    public void Awake()
    {
        expHelper = new ExperienceHelper();
    }

    private void Update()
    {
        int exp = StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>().Experience;
        int level = expHelper.GetLevelByExp(exp);

        // The text is reassigned only when the level changes, not on every frame.
        if (LevelText.text != level.ToString())
        {
            LevelText.text = level.ToString();
        }

        float fill = 1;
        int levelsCount = expHelper.GetLevelsCount();

        // At or above the level count there is no next threshold, so the bar stays full.
        if (level < levelsCount)
        {
            int nextExpCount = expHelper.GetExpOnLevel(level + 1);
            int myExpCount = exp - expHelper.GetExpOnLevel(level);
            int diff = nextExpCount - expHelper.GetExpOnLevel(level);
            // Fill is the progress within the current level: if level 3 starts at 100 exp and
            // level 4 at 200, then 150 exp gives 50 / 100 = 0.5.
            fill = (float)myExpCount / diff;
        }

        ExperienceBar.fillAmount = fill;
    }

    #endregion
}
