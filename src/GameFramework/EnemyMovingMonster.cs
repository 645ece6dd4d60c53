/*
 * An enemy that walks left and right along x at Speed, starting in a random direction and turning
 * around when its radius reaches one of the edges set by SetWallEnv.
 */
using UnityEngine;

namespace GameFramework
{
    public class EnemyMovingMonster : EnemyBase
    {
        private bool _isMovingRight;
        private Rigidbody2D _rigidbody;

        public void Awake()
        {
            _rigidbody = GetComponent<Rigidbody2D>();
        }

        void Start()
        {
            _isMovingRight = Random.value < 0.5;
        }

        void FixedUpdate()
        {
            if (CoreSettings.GamePause)
                return;

            // Each step moves by Speed times the frame step: for example, Speed 3 with a 0.02 s
            // step moves 0.06 units.
            Vector3 monsterDestination =
                new Vector3(
                    transform.position.x + ((_isMovingRight) ?
                        Speed * Time.deltaTime :
                        -(Speed * Time.deltaTime)),
                    transform.position.y,
                    transform.position.z);

            _rigidbody.MovePosition(monsterDestination);

            // These checks read transform.position, which MovePosition only changes at the next
            // physics update, so the turn uses the position from before this step.
            if (_isMovingRight)
            {
                if (transform.position.x + MonsterRadius >= _myRightEdge)
                {
                    _isMovingRight = false;
                }
            }

            if (!_isMovingRight)
            {
                if (transform.position.x - MonsterRadius <= _myLeftEdge)
                {
                    _isMovingRight = true;
                }
            }
        }
    }
}
