/*
 * Runs a shield that is either on until told otherwise or on a countdown. Callers start it through
 * StartPermanentShield or SetShieldForTime; Update ticks a timed shield down, switching to
 * blinking once the remaining time reaches BLINK_TIME and to off at zero. ChangeState alone drives
 * the animator flag, the particles and the appear sound.
 */
using UnityEngine;

public class Shield : MonoBehaviour
{
    /// <summary>
    /// Remaining seconds at which a timed shield starts blinking; EndPermanentShield also uses it
    /// as the whole blink length.
    /// </summary>
    const float BLINK_TIME = 1.16666666666666666666666666666667f;

    enum State
    {
        PermanentOff,
        PermanentOn,
        TimerOff,
        TimerOn,
        TimerBlinking
    }

	/// <summary>
	/// Defaults to PermanentOff, the enum's first value, so the shield stays off until a caller
	/// starts it.
	/// </summary>
	State state;
    float _timerToStop;
    float _multFactor = 1.0f;

    Animator _animator;
    ParticleSystem _particleSystem;
    bool _particlesActive = false;

    void Awake()
    {
        _animator = GetComponent<Animator>();
        _particleSystem = transform.Find("shield_particles").GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update ()
    {
		switch(state)
		{
		case State.PermanentOff:
			break;

		case State.PermanentOn:
			break;

		case State.TimerOff:
			break;

		case State.TimerOn:

			_timerToStop -= Time.deltaTime;
			if(_timerToStop <= BLINK_TIME)
			{
                ChangeState(State.TimerBlinking);
			}
			break;

		case State.TimerBlinking:

			_timerToStop -= Time.deltaTime;
			if(_timerToStop <= 0)
			{
				ChangeState(State.TimerOff);
			}
			break;
		}
	}

	void ChangeState(State newState)
	{
	    bool newParticlesActive = false;
	    switch (newState)
	    {
	        case State.PermanentOff:
	        break;

	        case State.PermanentOn:
	            newParticlesActive = true;
                _animator.SetBool("shieldOn", true);
	        break;

            case State.TimerOff:
                _timerToStop = 0;
            break;

            case State.TimerOn:
                newParticlesActive = true;
                _animator.SetBool("shieldOn", true);
                break;

            case State.TimerBlinking:
                newParticlesActive = true;
                _animator.SetBool("shieldOn", false);
            break;
        }
        // Only a real change plays or stops the effect, so going from TimerOn to TimerBlinking
        // keeps the particles running without replaying the sound.
        if (newParticlesActive != _particlesActive)
        {
            if (newParticlesActive)
            {
                SoundManager.PlaySound("Shield_Appear_v1");
                _particleSystem.Play();
            }
            else
            {
                _particleSystem.Stop();
            }
            _particlesActive = newParticlesActive;
        }

        state = newState;
	}

    public void SetDurationMultiplier(float factor)
    {
        _multFactor = factor;
    }

    public bool IsShieldOn()
    {
        return state == State.TimerOn || state == State.TimerBlinking || state == State.PermanentOn;
    }

    public void StartPermanentShield()
    {
        ChangeState(State.PermanentOn);
    }

    public void EndPermanentShield()
    {
        _timerToStop = BLINK_TIME;
		ChangeState(State.TimerBlinking);
    }

    public void SetShieldForTime(float time)
	{
		if(state == State.TimerOn)
		{
			// Max keeps the longer time, so a shorter pickup never cuts a running shield short:
			// with 5 s left, time 2 and factor 1.5 give 3, and 5 stays.
			_timerToStop = Mathf.Max(_timerToStop, time * _multFactor);
		}
		else if(state == State.TimerBlinking
			|| state == State.TimerOff)
		{
			_timerToStop = Mathf.Max(_timerToStop, time * _multFactor);
			ChangeState(State.TimerOn);
		}
		else if(state == State.PermanentOff)
		{
			// If the scaled time is already at or below BLINK_TIME, the next Update goes straight
			// to blinking.
			_timerToStop = time * _multFactor;
			ChangeState(State.TimerOn);
		}
	}
}
