/*
 * Raises or lowers spikes depending on whether the player's rigidbody centre of mass lies within
 * Radius. It drives the animator's "sawPlayer" flag and plays a sound when the spikes come out.
 */
using UnityEngine;

namespace GameFramework
{
    public class MonsterSpikes : MonoBehaviour
    {
        public Animator SpikesAnimator;
        public float Radius = 6f;
        private float SqrRadius;
        private bool _spikesEnabled;

        public void Awake()
        {
            // Squared once so FixedUpdate can compare squared distances without a square root. A
            // later change to Radius is not picked up.
            SqrRadius = Radius * Radius;
        }

        public void FixedUpdate()
        {
            bool isSawPlayer = false;

            // With no player instance, isSawPlayer stays false and the spikes retract.
            if (PlayerController.Instance != null)
            {
                Vector2 point = transform.position;
                isSawPlayer = (PlayerController.Instance.GetComponent<Rigidbody2D>().worldCenterOfMass - point).sqrMagnitude <
                           SqrRadius;
            }

            // Acts only on a change, so the sound plays once per approach instead of every step.
            if (_spikesEnabled != isSawPlayer)
            {
                Spikes(isSawPlayer);
                _spikesEnabled = isSawPlayer;
            }
        }

        public void Spikes(bool isEnableSpikes)
        {
            SpikesAnimator.SetBool("sawPlayer", isEnableSpikes);

            if (isEnableSpikes)
            {
                SoundManager.PlaySound("thorns");
            }
        }
    }
}
