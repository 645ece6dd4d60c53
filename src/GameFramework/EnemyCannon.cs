/*
 * A turret enemy. While the player is within SeekDistance, it turns its child "enemy" part toward
 * the player and gives the player's transform to its Shooter as the target; out of range, it
 * clears the target.
 */
using UnityEngine;

namespace GameFramework
{
    public class EnemyCannon : EnemyBase
    {
        public float SeekDistance = 10f;
	
        protected Transform _movingPart;
        private Shooter _shooter;

        public void Awake()
        {
            _movingPart = transform.FindChild("enemy");
            _shooter = GetComponent<Shooter>();
        }

        /// <summary>
        /// Relies on Awake having cached the Shooter, and passes hardness on to it before calling
        /// its OffsetZero.
        /// </summary>
        public override void SetHardness(float hardness)
        {
            base.SetHardness(hardness);
            _shooter.SetHardness(hardness);
            _shooter.OffsetZero();
        }

        public static float Angle(Vector3 a, Vector3 t)
        {
            // Converts the Atan2 result for the line from a to t from radians to degrees.
            float answer = (Mathf.Atan2(t.y - a.y, t.x - a.x) * 180) / Mathf.PI;
            return (answer < 0) ? answer : answer + 360; 
        }

        public void FixedUpdate()
        {
            if (CoreSettings.GamePause)
                return;

            Transform player = PlayerController.Instance.transform;

            if (Vector3.Distance(player.transform.position, transform.position) > SeekDistance)
            {
                _shooter.Target = null;
                return;
            }

            Vector3 target = player.transform.position;

            float rAngle = Angle(transform.position, target);

            // Turns at most 700 degrees per second. In FixedUpdate, Time.deltaTime equals the
            // fixed step, so a 0.02 s step allows 14 degrees.
            _movingPart.rotation = Quaternion.RotateTowards(
                _movingPart.rotation,
                Quaternion.Euler(-rAngle + 180, 90, -90),
                700 * Time.deltaTime);

            _shooter.Target = player.transform;
        }
    }
}
