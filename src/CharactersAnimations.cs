/*
 * Drives the menu characters and camera through a small state machine. Public Show and Hide
 * methods call ChangeState, which starts the clips for the new state and then records it. Update
 * polls the three Animation components each frame and moves on when a clip finishes. Start and
 * select states advance to their Loop state, and End and claim states advance to Idle. Loop, Idle,
 * ShowOff and None wait for the next public call. Instance points at whichever copy ran Awake
 * last.
 */
using UnityEngine;

public class CharactersAnimations : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake, so it is null for any caller that uses it before a copy has awakened.
	/// </summary>
	public static CharactersAnimations Instance;

    enum CharectersState
    {
        Idle,
        UpgradesStart,
        UpgradesLoop,
        UpgradesBuy,
        UpgradesEnd,
        MissionClaim,
        SlideStart,
        SlideLoop,
        SlideEnd,
        SkinsStart,
        SkinsLoop,
        SkinsSelect,
        SkinsEnd,
        ShowOff,
        None,
    }

    /// <summary>
    /// isPlaying on these components is true while any clip on them plays, queued clips included,
    /// so Update waits until the watched component is fully idle.
    /// </summary>
    public Animation player;
    public Animation assistent;
    public Animation mainCamera;

    /// <summary>
    /// Starts as None, which Update ignores, so nothing animates until the first public call.
    /// </summary>
    CharectersState state = CharectersState.None;

    private void Awake()
    {
        Instance = this;    
    }


    // Update is called once per frame
    void Update () 
	{
		// Each transient case watches the component whose clip ends that phase. The assistant ends
		// upgrade start and end. The player ends buy, claim and skin select. The camera ends slide
		// and skin start and end.
		switch(state)
		{
        case CharectersState.Idle:
			break;
        case CharectersState.UpgradesStart:
				if(!assistent.isPlaying)
					ChangeState(CharectersState.UpgradesLoop);
			break;
        case CharectersState.UpgradesLoop:
			break;
        case CharectersState.UpgradesBuy:
				if(!player.isPlaying)
					ChangeState(CharectersState.UpgradesLoop);
			break;
        case CharectersState.UpgradesEnd:
				if(!assistent.isPlaying)
					ChangeState(CharectersState.Idle);
			break;
        case CharectersState.MissionClaim:
				if(!player.isPlaying)
					ChangeState(CharectersState.Idle);
			break;
        // Outside tvOS, ChangeState plays no camera clip for SlideStart, so unless the camera is
        // still busy this moves to SlideLoop on the next frame.
        case CharectersState.SlideStart:
				if(!mainCamera.isPlaying)
					ChangeState(CharectersState.SlideLoop);
			break;
        case CharectersState.SlideLoop:
			break;
        case CharectersState.SlideEnd:
				if(!mainCamera.isPlaying)
					ChangeState(CharectersState.Idle);
			break;
        case CharectersState.SkinsStart:
                if (!mainCamera.isPlaying)
					ChangeState(CharectersState.SkinsLoop);
			break;
        case CharectersState.SkinsSelect:
                if (!player.isPlaying)
					ChangeState(CharectersState.SkinsLoop);
			break;
        case CharectersState.SkinsLoop:
			break;
        case CharectersState.SkinsEnd:
                if (!mainCamera.isPlaying)
					ChangeState(CharectersState.Idle);
			break;
        case CharectersState.ShowOff:
			break;
            case CharectersState.None:
                break;
		}
	}

	/// <summary>
	/// No transition is rejected, so any state may follow any other. The stored state changes only
	/// after the clips for newState are started, so the switch runs while state still holds the old
	/// value.
	/// </summary>
	void ChangeState(CharectersState newState)
	{
        switch (newState)
        {
            case CharectersState.Idle:
                // Play is only called when idle_showoff is not already playing, leaving a running
                // loop untouched.
                if (!player.IsPlaying("idle_showoff"))
                    player.Play("idle_showoff");

                // The assistant object is hidden here and only shown again by UpgradesStart.
                assistent.gameObject.SetActive(false);
                break;
            case CharectersState.UpgradesStart:
                player.Play("upgr_in");
                assistent.gameObject.SetActive(true);
                assistent.Play("a_upgr_start");

                // tvOS gets its own camera clips. The same check appears in every branch that
                // moves the camera except ShowOff.
                if (GameFramework.CoreSettings.tvOS)
                    mainCamera.Play("cameraUpgrade_tv");
                else
                    mainCamera.Play("cameraUpgrade");
                break;
            case CharectersState.UpgradesLoop:
                assistent.Play("a_upgr_loop");
                player.Play("upgr_loop");
                break;
            case CharectersState.UpgradesBuy:
                SoundManager.PlaySound("Upgrade_Assistant_Repair");
                assistent.Play("a_upgr_act");
                player.Play("upgr_act");
                // Starts the particle effect on a child found by its full bone path under the
                // assistant. If any bone on that path is renamed, FindChild returns null and this
                // line throws.
                assistent.transform.FindChild("assistant_root/assistant_rotator/body_H/body_B/body_bone/shoulder_r_proper/elbow_r_proper/hand_r_proper/hand_automator_r/assis_upgr").GetComponent<ParticleSystem>().Play();

                assistent.transform.FindChild("assistant_root/assistant_rotator/body_H/body_B/body_bone/shoulder_r_proper/elbow_r_proper/hand_r_proper/hand_automator_r/assis_upgr").GetComponent<ParticleSystem>().Play();
                break;
            case CharectersState.UpgradesEnd:
                assistent.Play("a_upgr_end");
                player.Play("upgr_out");

                if (GameFramework.CoreSettings.tvOS)
                    mainCamera.Play("cameraUpgrade_off_tv");
                else
                    mainCamera.Play("cameraUpgrade_off");

                break;
            case CharectersState.MissionClaim:
                player.Play("missionClaim");
                break;
            case CharectersState.SlideStart:
                if (!player.IsPlaying("idle_showoff"))
                    player.Play("idle_showoff");

                assistent.gameObject.SetActive(false);

                // Only tvOS has a slide camera move; elsewhere the camera is left as it is.
                if(GameFramework.CoreSettings.tvOS)
                    mainCamera.Play("camera_uiSlide_tv");
                break;
            case CharectersState.SlideLoop:
                break;
            case CharectersState.SlideEnd:
                if (GameFramework.CoreSettings.tvOS)
                    mainCamera.Play("camera_uiSlide_off_tv");
                break;
            case CharectersState.SkinsStart:
                player.Play("idle_showoff");
                assistent.gameObject.SetActive(false);

                if (GameFramework.CoreSettings.tvOS)
                    mainCamera.Play("camera_uiSlide_tv");
                else
                    mainCamera.Play("cameraCustomize");
                break;
            case CharectersState.SkinsSelect:
                // Animation.Play does not rewind a clip that is already playing, so Stop comes
                // first to restart missionClaim on every skin selection.
                player.Stop();
                player.Play("missionClaim");
                break;
            case CharectersState.SkinsLoop:
                if (!player.IsPlaying("idle_showoff"))
                    player.Play("idle_showoff");
                break;
            case CharectersState.SkinsEnd:
                if (GameFramework.CoreSettings.tvOS)
                    mainCamera.Play("camera_uiSlide_off_tv");
                else
                    mainCamera.Play("cameraCustomize_off");
                break;
            case CharectersState.ShowOff:
                // Play with no name plays the camera's default clip.
                mainCamera.Play();
                player.Play("show_off");
                // idle_platform starts when show_off ends; ShowOff has no Update transition and
                // stays until another public call.
                player.PlayQueued("idle_platform");
                assistent.gameObject.SetActive(false);
                break;
            case CharectersState.None:
                assistent.gameObject.SetActive(false);
                break;
        }

        state = newState;		
	}

    #region
    /// <summary>
    /// Each method maps to exactly one ChangeState call and does not check the current state. For
    /// example, ShowBuyUpgradesAnimations from Idle plays the buy clips and then settles in
    /// UpgradesLoop.
    /// </summary>
    public void ShowUpgradesAnimations()
    {
        ChangeState(CharectersState.UpgradesStart);
    }

    public void ShowBuyUpgradesAnimations()
    {
        ChangeState(CharectersState.UpgradesBuy);
    }

    public void HideUpgradesAnimations()
    {
        ChangeState(CharectersState.UpgradesEnd);
    }

    public void ShowSlideAnimations()
    {
        ChangeState(CharectersState.SlideStart);
    }

    public void HideSlideAnimations()
    {
        ChangeState(CharectersState.SlideEnd);
    }

    public void ShowSkinAnimations()
    {
        ChangeState(CharectersState.SkinsStart);
    }

    public void HideSkinAnimations()
    {
        ChangeState(CharectersState.SkinsEnd);
    }

    public void ShowSelectSkinAnimations()
    {
        ChangeState(CharectersState.SkinsSelect);
    }

    public void ShowStartGameAnimations()
    {
        ChangeState(CharectersState.ShowOff);
    }

    public void ShowMissionClaimAnimations()
    {
        ChangeState(CharectersState.MissionClaim);
    }
    #endregion
}
