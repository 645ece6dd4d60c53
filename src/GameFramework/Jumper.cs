/*
 * Launches the player into a big jump when the player hits a jumper tagged bottom. Static counters
 * record how many spawned jumpers were used at least once.
 */
using UnityEngine;
using PathologicalGames;
namespace GameFramework
{
    public class Jumper : MonoBehaviour
    {
        public float JumpSpeed;

        private static int SpawnedLiftCount;
        private static int OneUseCount;
        private bool IsNeverUsed;

        void OnSpawned(SpawnPool pool)
        {
            SpawnedLiftCount++;
            IsNeverUsed = true;
        }

        void Reset()
        {
            JumpSpeed = 50f;
        }
        public static void ResetCounters()
        {
            SpawnedLiftCount = OneUseCount = 0;
        }

        /// <summary>
        /// True only when at least one jumper has spawned since ResetCounters and every one has
        /// been hit; with none spawned it is false.
        /// </summary>
        public static bool IsAllJumpersUsed()
        {
            return (SpawnedLiftCount > 0) && (SpawnedLiftCount == OneUseCount);
        }

        void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.transform.tag == "Player" && transform.transform.tag == "bottom")
            {
                // IsNeverUsed, set on each spawn, lets a jumper add to OneUseCount only on its
                // first hit.
                if (IsNeverUsed)
                {
                    OneUseCount++;
                }

                IsNeverUsed = false;

                SoundManager.PlaySound("dash");
                PlayerController.Instance.StartBigJump(true, JumpSpeed);
            }
        }
    }
}
