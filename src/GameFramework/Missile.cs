/*
 * A homing rocket run as a three-state machine. FlyUp moves it straight up in Update until
 * SetTarget supplies a target, or until it has flown too far without one. ClosingTarget steers it
 * at the target through a kinematic rigidbody in FixedUpdate. Dying detaches the trail, plays the
 * hit sound and destroys the rocket. FindClosestTarget picks the nearest obstacle above a position
 * for use with SetTarget.
 */
using UnityEngine;
using System.Linq;

namespace GameFramework
{
    public class Missile : MonoBehaviour
    {
        public enum State
        {
            FlyUp,
            ClosingTarget,
            Dying
        }

        public float LinearSpeed = 25f;
        public float PathWithoutTargetToDie = 21f;

        private Transform _target;
        /// <summary>
        /// Distance flown straight up so far; with the defaults 25 and 21, a missile without a
        /// target dies after just under a second.
        /// </summary>
        private float pathWithoutTarget;
        private State state;

        /// <summary>
        /// Created only by AddBoomCollider when FlyUp first sees a target.
        /// </summary>
        private Rigidbody2D _rigidbody;

        void Start()
        {
            SoundManager.PlaySound("Rocket_Launch");
        }

        void Update()
        {
            if (CoreSettings.GamePause)
            {
                return;
            }

            switch (state)
            {
                case State.FlyUp:
                    var distance = LinearSpeed*Time.deltaTime;
                    pathWithoutTarget += distance;
                    transform.position = new Vector3(transform.position.x,
                        transform.position.y + distance,
                        transform.position.z);

                    if (_target != null)
                    {
                        state = State.ClosingTarget;
                        AddBoomCollider();
                    }
                    else if (pathWithoutTarget > PathWithoutTargetToDie)
                    {
                        state = State.Dying;
                    }
                    break;
            }
        }

        void FixedUpdate()
        {
            if (CoreSettings.GamePause)
            {
                return;
            }

            switch (state)
            {
                case State.ClosingTarget: 
                    // A destroyed target compares equal to null in Unity, so losing the target
                    // mid-flight ends the missile.
                    if (_target == null)
                    {
                        state = State.Dying;
                        break;
                    }

                    var distance = LinearSpeed * Time.deltaTime;

                    Vector2 direction = _target.transform.position - this.transform.position;

                    // Moves a fixed step per physics tick along the current line to the target,
                    // re-aimed each tick.
                    _rigidbody.MovePosition(_rigidbody.position + direction.normalized*distance);

                    // Subtracting 90 makes rotation 0 mean pointing straight up; a target directly
                    // above gives 90 - 90 = 0.
                    float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
                    _rigidbody.MoveRotation(angle);

                    break;

                case State.Dying:
                    GameObject trail = transform.FindChild("rocket_trail").gameObject;
                    // The trail is unparented so it outlives the missile and is removed 4 seconds
                    // later; disabling stops FixedUpdate from repeating this before destruction
                    // completes.
                    trail.transform.parent = null;
                    SoundManager.PlaySound("Rocket_Hit");
                    Destroy(this.gameObject);
                    Destroy(trail, 4f);
                    enabled = false;
                    break;
            }
        }

        public void SetState(State state)
        {
            this.state = state;
        }

        public State GetState()
        {
            return state;
        }

        public void SetTarget(Transform target)
        {
            this._target = target;
        }

        public static float SeekDistance = 13f;

        public static Transform FindClosestTarget(Vector3 rocketPosition)
        {
            // NameToLayer returns a layer index, which is shifted into a single mask bit for the
            // overlap query.
            int layerMask = LayerMask.NameToLayer("Obstacles");
            Collider2D[] colliders = Physics2D.OverlapCircleAll(rocketPosition, SeekDistance, 1 << layerMask);

            if (colliders.Length == 0)
            {
                return null;
            }

            // Only colliders whose transform is more than 1 unit above the position count; closer
            // ones below or level are ignored.
            var upColliders = colliders.Where(x => rocketPosition.y + 1f < x.gameObject.transform.position.y);

            if (upColliders.Any())
            {
                var sortedColliders = upColliders.OrderBy(x => (x.transform.position - rocketPosition).sqrMagnitude);

                var closestCollider = sortedColliders.First();
                return closestCollider.gameObject.transform;
            }

            return null;
        }

        private void AddBoomCollider()
        { 
            var collider = gameObject.GetComponent<CircleCollider2D>();
            
            // An existing circle collider makes the call return early, so repeated calls add no
            // second collider or rigidbody.
            if (collider != null)
            {
                return;
            }

            CircleCollider2D circleCollider = gameObject.AddComponent<CircleCollider2D>();
            // The trigger reports overlaps, and the kinematic rigidbody is moved only by
            // MovePosition and MoveRotation, not by forces.
            circleCollider.isTrigger = true;

            _rigidbody = gameObject.AddComponent<Rigidbody2D>();
            _rigidbody.isKinematic = true;
            _rigidbody.interpolation = RigidbodyInterpolation2D.Interpolate;
        }
    }
}
