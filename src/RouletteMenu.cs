/*
 * Runs the roulette screen, where watching a rewarded video starts a roulette spin. Opening it
 * resets the roulette, logs whether the roulette and a video are ready, and shows the video button
 * as active or loading. In the loading case a coroutine polls each frame until both are ready. A
 * click runs WatchVideo, which sets _blocked so close and back presses are ignored until the video
 * ends and, after a reward, until the spin stops. Closing stops the polling and requests local
 * notifications when the roulette is unavailable.
 */
using System.Collections;
using Roulette;
using UnityEngine;
using GameFramework;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class RouletteMenu : Menu
{
    public GameObject DefaultSelection;
    [SerializeField]
    private GameObject _videoButton;
    [SerializeField]
    private Sprite _disabledVideoSprite;

    /// <summary>
    /// True while a video, or the spin it starts, is in progress; LoadRoulette clears it on each
    /// opening.
    /// </summary>
    private bool _blocked; 


    private Roulette.Roulette _roulette;

    public void Awake()
    {

        _roulette = transform.FindChild("Panel/rouletteGroup/roulette").GetComponent<Roulette.Roulette>();
    }

    public bool IsVideoReady()
    {
        return SuperSonicManager.CanShowVideo();
    }

    public bool IsRouletteReady()
    {
        return Roulette.Roulette.IsAvailable();
    }
    
    protected override void OnActivated()
    {
        base.OnActivated();
        LoadRoulette();
        MenuManager.Instance.ChangeSelection(DefaultSelection);

        Dictionary<string, string> fields = new Dictionary<string, string>
            {
                {"timer_video", (IsRouletteReady() ? "yes/":"no/") + (IsVideoReady() ? "yes": "no")},
            };

        SoundManager.PlaySound("roulette_appear");
        AnalyticsManager.Instance.LogEventWithParameters("menu_roulette_open", fields);
        if (IsVideoReady() && IsRouletteReady())
        {
            SetVideoButtonActive(VideoButtonState.Active);
        }
        else
        {
            SetVideoButtonActive(VideoButtonState.Loading);
            // Started by name so that OnStartClosing can stop it by the same name.
            StartCoroutine("ActivateVideoButtonWhenReady");
            
        }
    }

    protected override void OnStartClosing()
    {
        base.OnStartClosing();
        if (!Roulette.Roulette.IsAvailable())
        {
            LocalNotifications.RequestNotifications();
        }
        // Stops the readiness polling if both conditions never became true while the menu was
        // open.
        StopCoroutine("ActivateVideoButtonWhenReady");
    }

    protected override bool OnBackPressed()
    {
        // Returning false while blocked leaves the back press unhandled here, so the menu cannot
        // close during a video or spin.
        if (_blocked) return false;
        // The base result is discarded, and this menu reports the press as handled.
        base.OnBackPressed();
        ClickedOnClose();
        return true;
    }

    IEnumerator ActivateVideoButtonWhenReady()
    {
        while(!SuperSonicManager.CanShowVideo() || !IsRouletteReady())
        {
            yield return null;
        }
        SetVideoButtonActive(VideoButtonState.Active);
    }

    enum VideoButtonState
    {
        Loading,
        Active,
        Inactive
    }

    private void SetVideoButtonActive(VideoButtonState newState)
    {
        switch (newState)
        {
            case VideoButtonState.Loading :
                // Loading looks dimmed but stays clickable. A click reaches VideoClicked, which
                // shows the video_failed popup while no video can be shown.
                _videoButton.GetComponent<Button>().interactable = true;
                _videoButton.GetComponent<Image>().overrideSprite = _disabledVideoSprite;
                _videoButton.transform.FindChild("reviveCost").GetComponent<TextMeshProUGUI>().color = new Color32(200,200,255,160);
                break;
            case VideoButtonState.Active :
                //set active state
                _videoButton.GetComponent<Button>().interactable = true;
                // A null overrideSprite lets the Image draw its normal sprite again.
                _videoButton.GetComponent<Image>().overrideSprite = null;
                _videoButton.transform.FindChild("reviveCost").GetComponent<TextMeshProUGUI>().color = Color.white;
                break;
            case VideoButtonState.Inactive :
                //set inactive(warning) state
                _videoButton.GetComponent<Button>().interactable = false;
                _videoButton.GetComponent<Image>().overrideSprite = _disabledVideoSprite;
                _videoButton.transform.FindChild("reviveCost").GetComponent<TextMeshProUGUI>().color = new Color32(200, 200, 255, 160);
                break;
        }
    }

    private void LoadRoulette()
    {
        _blocked = false;
        _roulette.ResetRoulette();
    }

    public void ClickedOnClose()
    {
        if (_blocked) return;
        SoundManager.PlaySoundUI("Window_Close");
        MenuManager.Instance.GoToMainMenu();
    }

    public void VideoClicked()
    {

        // The sound plays before the checks, so ignored clicks are still heard.
        SoundManager.PlaySoundUI("Button_Press");

        if (_blocked) return;

        // When the roulette is unavailable the click does nothing and shows no message.
        if (!IsRouletteReady()) return;

        if (!SuperSonicManager.CanShowVideo())
        {
            string text = I2.Loc.ScriptLocalization.Get("video_failed");
            PopupsManager.Instance.ShowTextPopupWithAutoHide(text);
            return;
        }

        StartCoroutine("WatchVideo");
    }

    IEnumerator WatchVideo()
    {

        // StartCoroutine runs up to the first yield at once, so _blocked is already set when
        // VideoClicked returns.
        _blocked = true;

        yield return null;

        SuperSonicManager.Instance.ShowRewardedVideo();
        while (SuperSonicManager.Instance.IsVideoInProgress())
        {
            yield return null;
        }

        if (SuperSonicManager.Instance.HasReward())
        {
            SuperSonicManager.Instance.ConsumeReward();
            VideoWatched();
            // Keeps the menu blocked until the spin started in VideoWatched finishes.
            while (_roulette.IsInProcess)
            {
                yield return null;
            }
        }
        else
        {
            VideoNotWatched();
        }

        _blocked = false;
    }

    void VideoWatched()
    {
        SetVideoButtonActive(VideoButtonState.Inactive);
        GetComponent<Animator>().SetTrigger("isReady");
        _roulette.StartGame();
    }

    void VideoNotWatched()
    {

    }
}
