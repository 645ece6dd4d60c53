/*
 * A rising laser that threatens the hero from below. CreateLaser spawns the single tracked
 * Instance from the Tunnel pool, and DestroyLaser returns it. Each physics step, the laser waits
 * until the hero climbs StartMoveDistance above it. It then moves according to the static moving
 * mode and calls HitByLaser whenever the hero is below it while IsDanger is set.
 */
using UnityEngine;
using PathologicalGames;

namespace GameFramework
{
    public class Laser : MonoBehaviour
    {
        [Tooltip("Laser movement speed")]
        public float MovingSpeed = 2.5f;

        [Tooltip("Distance between hero and laser from which laser start move at game begining or after revive")]
        public float StartMoveDistance = 10f;

        [Tooltip("Distance between hero and laser from which laser start accelerate")]
        public float MaxDistance = 15f;

        [Tooltip("Distance between hero and laser from which laser start move its normal speed")]
        public float StartMoveNormalDistance = 10f;

        public static Laser Instance;

        public enum MovingMode
        {
            ChaseHero,
            Tutorial,
            WaitBossFighting
        }
		
        //Tutorial
        private float safeOffsetTutorial = 10;
        
        //Safe offset during boss fighting
        private float safeOffsetBoss = 10;

        /// <summary>
        /// The mode is static, so SetMovingMode affects whichever laser is active and the setting
        /// outlives despawn and respawn.
        /// </summary>
        private static MovingMode movingMode = MovingMode.ChaseHero;

        public static bool IsActive;
       
        public bool IsWaiting = true;
        public bool IsDanger = true;

        private float speed;

        [SerializeField]
        private Renderer _raysRenderer;

        private void FixedUpdate()
        {
            if (CoreSettings.GamePause)
            {
                return;
            }

            //Wait while distance between hero and laser greater than StartMoveDistance
            if (IsWaiting && GetDistanceToHero() > StartMoveDistance)
            {
                // Once cleared, IsWaiting stays false here; only outside code sets it back.
                IsWaiting = false;
            }

            if (!IsWaiting)
            {
                ProcessMovingMode();
            }

            // A negative distance means the hero's y is below the laser's.
            if (GetDistanceToHero() < 0 && IsDanger)
            {
                OnHeroTouchLaser();
            }
        }

        public static void SetMovingMode(MovingMode newMovingMode)
        {
            movingMode = newMovingMode;
        }

        public bool IsVisible()
        {
            return _raysRenderer.isVisible;
        }

        private void ProcessMovingMode()
        {
            // Every moving step re-arms IsDanger, so clearing it from outside lasts only while the
            // laser is still waiting.
            IsDanger = true;

            switch (movingMode)
            {
                case MovingMode.ChaseHero:
                    // Three bands; with the defaults 2.5, 10 and 15, a hero 8 above moves the
                    // laser up 2.5 units per second, 12 above moves it 5 per second, and 20 above
                    // snaps it to 15 below the hero, so the gap never exceeds MaxDistance after
                    // this step.
                    float distance = GetDistanceToHero();
                    if (distance < StartMoveNormalDistance)
                    {
                        float valueChange = this.MovingSpeed * Time.deltaTime;
                        transform.position = new Vector3(transform.position.x,
                            transform.position.y + valueChange,
                            transform.position.z);

                        break;
                    }

                    if (distance < MaxDistance)
                    {
                        float valueChange = this.MovingSpeed * 2 * Time.deltaTime;
                        transform.position = new Vector3(transform.position.x,
							transform.position.y + valueChange,
							transform.position.z);
                    }
			        else
			        {
				        transform.position = new Vector3(transform.position.x,
							PlayerController.Instance.transform.position.y - MaxDistance,
							transform.position.z);
			        }
                    break;
                
                
                case MovingMode.Tutorial:

                    Vector3 targetPosition = new Vector3(10.56f, MainCamera.Instance.transform.position.y - safeOffsetTutorial);
                    // Lerping by Time.deltaTime covers a fraction of the remaining gap each step,
                    // so the laser eases towards a point safeOffsetTutorial below the camera
                    // instead of jumping there; this target has z 0.
                    transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime);

                    break;

                case MovingMode.WaitBossFighting:

                    float delta = MainCamera.Instance.transform.position.y;
                    if (Boss.IsActive())
                    {
                        // Uses the lower of the camera and the active boss, so the laser settles
                        // safeOffsetBoss below both.
                        delta = Mathf.Min(Boss.Instance.transform.position.y, delta);
                    }
        			
                    Vector3 position = new Vector3(10.56f, delta - safeOffsetBoss);
                    transform.position = Vector3.Lerp(transform.position, position, Time.deltaTime);
                    
                    break;

            }

            // keep laser Y position above the lower bound
            if (this.transform.position.y < 3.6f)
            {
                Vector3 position = this.transform.position;
                position.y = 3.6f;
                this.transform.position = position;
            }
        }

        private float GetDistanceToHero()
        {
            return (PlayerController.Instance.transform.position.y - transform.position.y);
        }

        private void OnHeroTouchLaser()
        {
            PlayerController.Instance.HitByLaser();
        }

        public static void CreateLaser(float heroY)
        {
            // Starts 25 units below the hero but never below the 3.6 floor that ProcessMovingMode
            // also enforces.
            Vector3 startPosition = new Vector3(10.56f, Mathf.Max(3.6f, heroY - 25f));     
			Instance = PoolManager.Pools["Tunnel"].Spawn("laser", startPosition, Quaternion.identity).GetComponent<Laser>();
            IsActive = true;
        }

        public static void DestroyLaser()
        {
            // The object is returned to the Tunnel pool rather than destroyed; IsActive is cleared
            // here and again in OnDestroy if the object is destroyed.
            PoolManager.Pools["Tunnel"].Despawn(Instance.transform);
            IsActive = false;
        }

        void OnDestroy()
        {
            IsActive = false;
        }
    }
}
