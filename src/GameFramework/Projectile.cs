/*
 * A pooled bullet that moves by _force each physics step. It goes back to the Projectiles pool
 * after LifeTime seconds or on entering a trigger tagged tube, and OnDespawned plays an explosion
 * effect on every return. OnSpawned resets LifeTime because pooled instances are reused, while
 * _force keeps its last value until SetForce is called. Pause freezes both the countdown and the
 * movement.
 */
using PathologicalGames;
using UnityEngine;

namespace GameFramework
{
    public class Projectile : MonoBehaviour
    {
        private Vector2 _force;
        public float LifeTime = 3f;

        private Rigidbody2D _rigidbody;

        public void Awake()
        {
            _rigidbody = GetComponent<Rigidbody2D>();
        }

        private void SpawnExplosionEffect()
        {
            EffectsManager.PlayEffect("bullet_expl", transform.position, transform.rotation, 2f);
        }

        public void OnSpawned()
        {
            LifeTime = 3f;
        }

        public void OnDespawned()
        {
            SpawnExplosionEffect();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("tube"))
            {
                PathologicalGames.PoolManager.Pools["Projectiles"].Despawn(transform);
            }
        }

        private void FixedUpdate()
        {
            if (CoreSettings.GamePause)
            {
                return;
            }

            // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so LifeTime counts
            // down in seconds.
            LifeTime -= Time.deltaTime;
            if (LifeTime < 0)
            {
                PathologicalGames.PoolManager.Pools["Projectiles"].Despawn(transform);
            }
            else
            {
                // _force is a velocity in units per second: (0, 10) with a 0.02 s step moves the
                // bullet 0.2 units.
                _rigidbody.MovePosition(_rigidbody.position + _force*Time.deltaTime);
            }
        }

        public void SetForce(Vector2 vector)
        {
            _force = vector;
        }
    }
}
