/*
 * Converts between total experience and level using running totals of the Levelup design table's
 * Experience column, built once in the constructor; GetExpOnCurrentLevel applies this to the
 * experience stored in the game state.
 */
using System.Collections.Generic;


public class ExperienceHelper
{
    public const int Infinity = -1;
    /// <summary>
    /// lev2exp[i] is the sum of rows 0..i; rows of 100 and 200 give [100, 300].
    /// </summary>
    List<int> lev2exp = new List<int>();

    public ExperienceHelper()
    {
        DataPipeline.DesignData.RoData<DesignData.Levelup> data =
            DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.Levelup>();
        for (int i = 0; i < data.GetLineCount(); i++)
        {
            int count = 0;
            for (int j = 0; j <= i; j++)
            {
                count += data.Get(j).Experience;
            }
            lev2exp.Add(count);
        }
    }

    /// <summary>
    /// The level is the index of the first total above exp: with [100, 300], exp 150 gives 1, and
    /// 300 or more gives 2, the row count.
    /// </summary>
    public int GetLevelByExp(int exp)
    {
        int count = lev2exp.Count;
        for (int i = 0; i < count; i++)
        {
            if (lev2exp[i] > exp)
                return i;
        }
        return count;
    }

    public int GetExpOnLevel(int level)
    {
        // Level 0 starts at 0 experience; past the table returns Infinity.
        if (level == 0)
            return 0;
        if (level > lev2exp.Count)
            return Infinity;
        return lev2exp[level - 1];
    }

    public int GetExpOnCurrentLevel(int level)
    {
        int currentLevel = GetLevelByExp(StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().Experience);
        return GetExpOnLevel(currentLevel);
    }

    public int GetExpToReachLevel(int level)
    {
        // Reads a single row, so this is that level's own increment rather than a running total
        // from lev2exp.
        DesignData.Levelup levelInfo = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.Levelup>().Get(level - 1);
        return levelInfo.Experience;
    }

    public int GetLevelsCount()
    {
        return DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.Levelup>().GetLineCount();
    }
}
