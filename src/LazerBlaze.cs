/*
 * Fades a red-edge warning image in as the player comes near the laser below it: the player's
 * height above the laser is turned into a 0 to 1 danger value, and the image alpha moves toward it
 * at FadeSpeed per second in unscaled time. The target falls to 0 when the laser is inactive, not
 * dangerous or on screen, or when flight has not begun.
 */
using UnityEngine;
using GameFramework;
using DG.Tweening;
using UnityEngine.UI;

public class LazerBlaze : MonoBehaviour
{
    public static LazerBlaze Instance;

    Transform _player;

    [SerializeField]
    float _maxDistance;
    [SerializeField]
    float _minDistance;
    public float FadeSpeed;

    Image _blazeImage;
    Color _originalColor;
    float _currentDangerLevel;

    public void Awake()
    {
        Instance = this;
        _blazeImage = transform.FindChild("blaze").GetComponent<Image>();
    }

    public void Start()
    {
        _currentDangerLevel = 0.0f;
        _originalColor = _blazeImage.color;
        Color startColor = _originalColor;
        startColor.a = _currentDangerLevel;
        _blazeImage.color = startColor;

        _player = PlayerController.Instance.transform;
    }

    void LateUpdate()
    {
        UpdateDangerLevel();
    }

    void UpdateDangerLevel()
    {
        float normalizedDistanceToPlayer = GetNormalizedDistanceToPlayer();
        // Any of these conditions drops the target to 0 so the warning fades out.
        if(!Laser.IsActive || !Laser.Instance.IsDanger || Laser.Instance.IsVisible() || !GameManager.Instance.IsFlyStarted())
        {
            normalizedDistanceToPlayer = 0.0f;
        }

        // The clamp stops the level from overshooting the target; with FadeSpeed 2 it changes by
        // at most 2 per second.
        if(_currentDangerLevel < normalizedDistanceToPlayer)
        {
            _currentDangerLevel = Mathf.Clamp(_currentDangerLevel + FadeSpeed * Time.unscaledDeltaTime, _currentDangerLevel, normalizedDistanceToPlayer);
        }
        else if(_currentDangerLevel > normalizedDistanceToPlayer)
        {
            _currentDangerLevel = Mathf.Clamp(_currentDangerLevel - FadeSpeed * Time.unscaledDeltaTime, normalizedDistanceToPlayer, _currentDangerLevel);
        }

        Color currentColor = _originalColor;
        currentColor.a = _currentDangerLevel;
        _blazeImage.color = currentColor;
    }

    float GetNormalizedDistanceToPlayer()
    {
        float distanceToPlayer = GetDistanceToPlayer();
        // Maps distance to danger, 1 at _minDistance or closer and 0 at _maxDistance or beyond;
        // with min 2, max 10 and distance 6 the result is 1 - 0.5 = 0.5.
        return 1.0f - Mathf.Clamp01((distanceToPlayer - _minDistance) / (_maxDistance - _minDistance));
    }

    float GetDistanceToPlayer()
    {
        if(Laser.IsActive)
        {
            float playerY = _player.position.y;
            return playerY - Laser.Instance.transform.position.y;
        }
        else
        {
            // Returning _maxDistance gives a danger of 0 when no laser exists.
            return _maxDistance;
        }
    }
}
