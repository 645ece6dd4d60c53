/*
 * Moves the main camera according to a small state machine set from outside: Stop leaves it still,
 * Boosters, Revive and Death aim at fixed or stored points, and FollowPlayer tracks the
 * protagonist with a sideways slide and yaw. FollowPlayer also caps the camera height under a live
 * boss and, once the boss is gone, eases the height back over two seconds. The state changes that
 * alter field of view cancel any running FOV tween by its "FOV" tag before starting a new one.
 * Every state except Stop ends with the same unscaled-time approach, so the camera keeps moving
 * while game time is paused.
 */
using UnityEngine;
using DG.Tweening;

namespace GameFramework
{
    public class MainCamera : MonoBehaviour
    {
        enum CameraStates
        {
            Stop,
            Boosters,
            FollowPlayer,
            Death,
            Revive,
        }

        public static MainCamera Instance;

        // Editor pre-defined
        public Vector3 OffsetFromPlayer;
        public Vector3 OffsetFromPlayerInDeath;
        public Vector3 BoostersPosition;
        public Vector3 ReviveOffset;
        public float OffsetFromBoss;
        /// <summary>
        /// Resolved in Awake from the scene object named protagonist.
        /// </summary>
        Transform _playerTransform;
        Vector3 _reviveBasePosition;
        Vector3 _deathBasePosition;
        public float SpeedMove;
        public float Slope;
        public float DiedFOV;
        public float NormalFOV;

        /// <summary>
        /// After a boss dies, these drive a 2 second blend from the last boss-capped height back to
        /// the normal follow height.
        /// </summary>
        bool _bossCamera = false;
        float _bossCameraTimer = 0;
        float _lastCameraTarget;

        Camera _camera;
        CameraStates _state;

        public void Awake()
        {
            Instance = this;

            _playerTransform = GameObject.Find("protagonist").transform;
            _state = CameraStates.Stop;
            _camera = GetComponent<Camera>();
        }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor; it fills the
        /// inspector values with defaults that differ for tvOS.
        /// </summary>
        public void Reset()
        {

            if(CoreSettings.tvOS)
            {
                OffsetFromPlayer = new Vector3(0.0f, 7.8f, -12.0f);
                BoostersPosition = new Vector3(10.5f, 8.47f, -12.0f);
            }
            else
            {
                OffsetFromPlayer = new Vector3(0.0f, 7.8f, -16.0f);
                BoostersPosition = new Vector3(10.5f, 10.27f, -16.0f);
            }

            ReviveOffset = new Vector3(0.0f, 10f, -16.0f);
            SpeedMove = 2.5f;
            Slope = 5.3f;
            DiedFOV = 25.0f;
            NormalFOV = 60.0f;

        }

        public void ShowBoosters()
        {
            _state = CameraStates.Boosters;
        }

        public void ShowRevive()
        {
            _state = CameraStates.Revive;

            // Keeps the player's height and depth but centres x at 10.5.
            _reviveBasePosition = _playerTransform.position;
            _reviveBasePosition.x = 10.5f;

            // Kills the previous tween tagged "FOV" so two field-of-view tweens never run
            // together.
            DOTween.Kill("FOV");
            _camera.DOFieldOfView(NormalFOV, 1.0f).SetTarget("FOV");
        }

        public void FollowPlayer()
        {
            _state = CameraStates.FollowPlayer;
        }

        public void ShowDeath(Vector3 deathPosition)
        {
            _deathBasePosition = deathPosition;
            _state = CameraStates.Death;

            DOTween.Kill("FOV");
            _camera.DOFieldOfView(DiedFOV, 1.0f).SetTarget("FOV");
        }

        public void StopCamera()
        {
            _state = CameraStates.Stop;
        }

        /// <summary>
        /// Unlike StopCamera this also cancels the FOV tween and snaps back to the normal field of
        /// view.
        /// </summary>
        public void ResetAndStopCamera()
        {
            _state = CameraStates.Stop;

            DOTween.Kill("FOV");
            _camera.fieldOfView = NormalFOV;
        }

        // Camera state machine
        void LateUpdate()
        {
            if(_state == CameraStates.Stop)
                return;

            Vector3 position = transform.position;
            if(_state == CameraStates.FollowPlayer)
            {
                float playerPosX = _playerTransform.position.x;

                // The further the player is from x 10.5, the more the camera slides and yaws
                // toward it; at x 6.5 both are (10.5-6.5)/2 = 2, a 2 unit shift and a 2 degree
                // yaw.
                float slidePos = (10.5f - playerPosX) / 2;
                float slideRot = (10.5f - playerPosX) / 2;
                var rotation = Quaternion.Euler(Slope, slideRot, 0);
                // Rotation eases toward the target at a rate of SpeedMove*2 per second.
                transform.rotation = Quaternion.Slerp(transform.rotation, rotation, SpeedMove * (Time.deltaTime * 2));

                position = (_playerTransform.position + OffsetFromPlayer) + new Vector3(slidePos, 0, 0);

                // While a boss is active the camera height is capped at the boss height plus
                // OffsetFromBoss.
                if(Boss.IsActive())
                {
                    if(Boss.Instance.IsDead())
                    {
                        _bossCamera = true;
                        // Reset on every frame the dead boss is still active, so the 2 s countdown
                        // starts only once Boss.IsActive turns false.
                        _bossCameraTimer = 2.0f;
                    }

                    Vector3 bossPos = Boss.Instance.transform.position;
                    float offset = bossPos.y  + OffsetFromBoss;

                    if(position.y > offset)
                    {
                        position.y = offset;
                    }

                    _lastCameraTarget = position.y;
                }
                else if(_bossCamera)
                {
                    _bossCameraTimer -= Time.unscaledDeltaTime;
                    if(_bossCameraTimer <= 0.0f)
                    {
                        _bossCamera = false;
                    }

                    // Blend factor rises from 0 to 1 as the timer drops from 2 to 0; at 1.5 s left
                    // it is 0.25, a quarter of the way to the follow height.
                    float delta = (2.0f - _bossCameraTimer) / 2.0f;
                    position.y = Mathf.Lerp(_lastCameraTarget, position.y, delta);
                }
            }

            if(_state == CameraStates.Boosters)
                position = BoostersPosition;

            if(_state == CameraStates.Revive)
                position = _reviveBasePosition + ReviveOffset;

            if(_state == CameraStates.Death)
                position = _deathBasePosition + OffsetFromPlayerInDeath;

            // Limiting the move to its own length times SpeedMove*deltaTime covers a fixed
            // fraction of the remaining distance each frame: with SpeedMove 2.5 and a 0.02 s
            // frame, 5%.
            var move = position - transform.position;
            move = Vector3.ClampMagnitude(move, move.magnitude * SpeedMove * Time.unscaledDeltaTime);
            var newCameraPos = transform.position + move;

            transform.position = newCameraPos;
        }
    }

}
