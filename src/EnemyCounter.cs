/*
 * Tracks how many enemies are in view in one static counter shared by all instances, and notifies
 * the boss singleton when a boss enemy appears.
 */
using GameFramework;
using UnityEngine;

public class EnemyCounter : MonoBehaviour
{
    public static int EnemyCountOnScreen;

    public bool IsBoss = false;

    void OnBecameVisible()
    {
        EnemyCountOnScreen ++;
        if (IsBoss)
        {
            Boss.Instance.OnBossBecameVisible();
        }
    }

    void OnBecameInvisible()
    {
        EnemyCountOnScreen --;
    }
}
