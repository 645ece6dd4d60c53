/*
 * Fires chains of pooled bullets at Target. SetHardness blends the Easy and Hard balances into the
 * current one. Each physics step then counts down a delay and shoots; after NumberOfBullets shots
 * it waits the chain delay and notifies ShooterListener. It stays idle until SetHardness has run,
 * and while Target is null.
 */
using GameFramework;
using PathologicalGames;
using System;
using UnityEngine;

public class Shooter : MonoBehaviour
{
    [Serializable]
    public class ShooterBalance
    {
        public int NumberOfBullets;
        public float NextBulletDelay;
        public float ShootForce;
        public float NextChainDelay;
    }

    public interface IShooterListener
    {
        void OnChainFinish(Shooter shooter);
    }

    /// <summary>
    /// Called at the end of every chain, including the chain reload that SetHardness performs.
    /// </summary>
    public IShooterListener ShooterListener { get; set; }

    public ShooterBalance Easy;
    public ShooterBalance Hard;

    public string SfxShoot;

    public Transform Target;
    public Transform Gun;

    private ShooterBalance _currentBalance;

    private int _numberOfBulletsInChain;
    private float _nextBulletDelay;

    public void SetHardness(float hardness)
    {
        if (_currentBalance == null)
        {
            _currentBalance = new ShooterBalance();
        }
        // Lerp clamps hardness to 0..1; Easy 3 and Hard 6 bullets at 0.5 give 4.5, which
        // Math.Round rounds to the even 4.
        _currentBalance.NumberOfBullets = (int)Math.Round(Mathf.Lerp(Easy.NumberOfBullets, Hard.NumberOfBullets, hardness));
        _currentBalance.NextBulletDelay = Mathf.Lerp(Easy.NextBulletDelay, Hard.NextBulletDelay, hardness);
        _currentBalance.ShootForce = Mathf.Lerp(Easy.ShootForce, Hard.ShootForce, hardness);
        _currentBalance.NextChainDelay = Mathf.Lerp(Easy.NextChainDelay, Hard.NextChainDelay, hardness);

        // Starts a fresh chain, so the first shot waits NextChainDelay.
        Reload(true);
    }

    void FixedUpdate()
    {
        if (CoreSettings.GamePause)
            return;

        if (_currentBalance == null)
        {
            return;
        }

        if (Target == null)
        {
            return;
        }
        _nextBulletDelay -= Time.deltaTime;

        if (_nextBulletDelay < 0)
        {
            SpawnBullet(Target.transform);

            _numberOfBulletsInChain++;

            // A full chain resets the count and waits NextChainDelay; otherwise the next bullet
            // waits NextBulletDelay.
            Reload(_numberOfBulletsInChain >= _currentBalance.NumberOfBullets);
        }
    }

    public void OffsetHalf()
    {
        _nextBulletDelay *= 0.5f;
    }

    public void OffsetZero()
    {
        // With zero delay, the next step's subtraction goes negative, so the shooter fires on that
        // step.
        _nextBulletDelay = 0;
    }

    public void Reload(bool isChainReload)
    {
        if (isChainReload)
        {
            _numberOfBulletsInChain = 0;
            _nextBulletDelay = _currentBalance.NextChainDelay;

            if (ShooterListener != null)
            {
                ShooterListener.OnChainFinish(this);
            }
        }
        else
        {
            _nextBulletDelay = _currentBalance.NextBulletDelay;
        }
    }

    void SpawnBullet(Transform target)
    {
        Transform bullet = PoolManager.Pools["Projectiles"].Spawn("bullet", Gun.transform.position, Quaternion.Euler(0, 0, 0));

        // Aims the gun after spawning; the bullet keeps its identity rotation and takes its
        // direction only from the force.
        Gun.transform.LookAt(target);

        bullet.GetComponent<GameFramework.Projectile>().SetForce(Gun.transform.forward * _currentBalance.ShootForce);

        if (SfxShoot != string.Empty)
            SoundManager.PlaySound(SfxShoot);

        ParticleSystem ps = Gun.gameObject.GetComponent<ParticleSystem>();
        if (ps)
            ps.Play();

        Animation anim = gameObject.GetComponent<Animation>();
        if (anim)
            anim.Play();
    }
}
