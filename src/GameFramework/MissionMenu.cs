/*
 * Drives the mission selection screen. One card is built for each entry of MissionManager's
 * ordered mission list, and a card's child index in the grid is treated as that mission's list
 * index throughout. Preload must run before anything else, because it finds the panel widgets,
 * builds the icon lookup and creates the cards. On activation LoadMission restyles every card by
 * mission state and starts a coroutine that later passes the chosen mission to
 * FillMenuWithMission, which fills the detail panel and then highlights and scrolls to the card.
 * Clicks and directional input both end in FillMenuWithMission or in claim and play actions.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameFramework
{
	public class MissionMenu : Menu
	{
		private GameObject      cards_grid;
		private TextMeshProUGUI description;
		/// <summary>
		/// Animator on the panel; its isOpen bool and safeOpen trigger show whether the mission
		/// reward safe is open.
		/// </summary>
		private Animator mission_safe;
		private TextMeshProUGUI prizecoins;
		private TextMeshProUGUI prizebattery;
		private SimpleProgressBar progress_bar;

		/// <summary>
		/// Mission last shown in the panel. A second click on it while it is ActiveUnlocked starts
		/// play, and directional navigation starts from its card.
		/// </summary>
		private Mission     currentSelectedMission;
		/// <summary>
		/// Set by LoadMission and read by AutoSelectMissionWithDelay, which waits autoSelectDelay
		/// seconds before showing this mission.
		/// </summary>
		private Mission     missionToSelect;
		private float       autoSelectDelay;

		[HideInInspector]
		public GameObject defaultSelection;

		private GameObject _cardPrefab;

		/// <summary>
		/// Card of the last ActiveUnlocked mission found by LoadMission, or null; the play and
		/// claim button animations act only on this card.
		/// </summary>
		private GameObject _activeMissionCard;

		public static MissionMenu Instance;

		public Sprite[] MissionIcons;

		private Dictionary<string, Sprite> _missionIconsDictionary;

		void Awake()
		{
			Instance = this;
		}

		public override void Preload ()
		{
			cards_grid = transform.FindChild ("Panel/cards_scroll/Viewport/cards_grid").gameObject;
			description    = transform.FindChild ("Panel/missionDisclamerText").GetComponent<TextMeshProUGUI>();
			mission_safe = transform.FindChild("Panel").GetComponent<Animator>();
			progress_bar = transform.FindChild("Panel/progressBar").GetComponent<SimpleProgressBar>();
			prizecoins  = transform.FindChild("Panel/prizeCoins").GetComponent<TextMeshProUGUI>();
			prizebattery  = transform.FindChild("Panel/prizeBattery").GetComponent<TextMeshProUGUI>();
		
			_cardPrefab = Resources.Load<GameObject>("Prefab/card_container");

			// Icons are keyed by sprite name, so Dictionary.Add throws if two sprites in
			// MissionIcons share a name.
			_missionIconsDictionary = new Dictionary<string, Sprite>();
			foreach (var icon in MissionIcons)
				_missionIconsDictionary.Add(icon.name, icon);
		
			CreateMissionsCards();
		}

		protected override void OnActivated ()
		{
			base.OnActivated ();

			LoadMission();

			AnalyticsManager.Instance.LogEvent("menu_missions_open");
		}
	
		protected override bool OnBackPressed()
		{
			SoundManager.PlaySoundUI("Window_Close");
			MenuManager.Instance.GoToMainMenu();

			return true;
		}

		private void FillMenuWithMission(Mission mission)
		{
			// Each listed state sets the description, progress bar, safe animation and play
			// button; a state not listed leaves the panel as it was but still becomes the
			// selection.
			switch (mission.CurrentState)
			{
			case Mission.State.Locked:
				description.text = I2.Loc.ScriptLocalization.Get("mission_locked_description");
				// Locked missions show a custom caption on an empty bar instead of real progress.
				progress_bar.UseCustomText = true;
				progress_bar.Set(0, 0);
				progress_bar.CustomText = I2.Loc.ScriptLocalization.Get("mission_progress_bar_locked");
				mission_safe.SetBool("isOpen", false);
				HidePlayButton();
				break;

			case Mission.State.ActiveUnlocked:
				description.text = mission.GetDescription();
				MissionManager.SetProgressbar(mission, progress_bar);
				mission_safe.SetBool("isOpen", false);
				// Only an active mission fades the play button in; the other listed states fade it
				// out.
				ShowPlayButton ();
				break;

			case Mission.State.CompleteAndHasReward:
				description.text = mission.GetDescription();
				MissionManager.SetProgressbar(mission, progress_bar);
				mission_safe.SetBool("isOpen", false);
				HidePlayButton();
				break;

			case Mission.State.Rewarded:
				description.text = mission.GetDescription();
                MissionManager.SetProgressbar(mission, progress_bar);
				mission_safe.SetBool("isOpen", true);
				// The prize labels are filled only when a reward is claimed, so a rewarded mission
				// opened later shows the open safe without amounts.
				prizecoins.text = string.Empty;
				prizebattery.text = string.Empty;
				HidePlayButton();
				break;
			}

			currentSelectedMission = mission;
			ChangeSelection(mission);
		}

		private void ChangeSelection (Mission mission)
		{
			// Stops a pending auto-select so it cannot override this selection later.
			StopCoroutine ("AutoSelectMissionWithDelay");

			List<Mission> missions = MissionManager.Instance.MissionsOrderedList;
			int index = missions.FindIndex(m => (m == mission));

            // Fallback focus is the middle of the first row, used when the mission has no card.
            float centerPosInScrollRect = cards_grid.GetComponent<GridLayoutGroup>().cellSize.y / 2f;

            Transform missionsGrid = cards_grid.transform;
			if (index >= 0 && index < missionsGrid.childCount)
			{
				for (int i = 0; i < cards_grid.transform.childCount; i++)
				{
					cards_grid.transform.GetChild(i).GetComponent<Animator>().SetBool("isSelected", (i == index));

					if (i == index)
					{
						// Row is i / 3 with integer division, so the grid is laid out three cards
						// per row, and the focus point is the row's vertical centre; for example,
						// i = 4 with 200-unit cells gives row 1 and a centre of 300.
						centerPosInScrollRect = (i/ 3 + 0.5f) * cards_grid.GetComponent<GridLayoutGroup>().cellSize.y;
						cards_grid.transform.GetChild(i).GetComponentInChildren<Selectable>().Select();
					}
				}
			}

			float total_height = missionsGrid.GetComponent<RectTransform>().rect.height;
			float scroll_height = missionsGrid.parent.GetComponent<RectTransform>().rect.height;
			// Converts the focus point to a normalized scroll value. With total height 1000,
			// viewport 400 and centre 300: focus_pos0 = 0.3, focus_pos = 300 + 400 × (0.3 − 0.5) =
			// 220, focus_pos2 = 0.22 and end_pos = 0.78. The result is inverted because
			// verticalNormalizedPosition is 1 at the top, and it is clamped to 0..1.
			float focus_pos0 = centerPosInScrollRect / total_height;
			float focus_pos = centerPosInScrollRect + (scroll_height * (focus_pos0 - 0.5f));

			float focus_pos2 = focus_pos / total_height;
			float end_pos = Mathf.Clamp01(1f - focus_pos2);

			ScrollRect scroll = missionsGrid.parent.parent.GetComponent<ScrollRect>();

			// Running tweens on the ScrollRect are killed before a new one starts, so quick
			// successive selections do not fight; tvOS scrolls over 0.5 s and other platforms over
			// 0.2 s.
			if (GameFramework.CoreSettings.tvOS) {
				scroll.DOKill ();
				DOTween.To (() => scroll.verticalNormalizedPosition, x => scroll.verticalNormalizedPosition = x, end_pos, 0.5f).SetTarget(scroll);
			} else
			{
				scroll.DOKill ();
				DOTween.To (() => scroll.verticalNormalizedPosition, x => scroll.verticalNormalizedPosition = x, end_pos, 0.2f).SetTarget(scroll);
			}
		}

		/// <summary>
		/// Resolves a card to its mission by its position among the grid's children, which relies
		/// on the cards being in list order; a transform that is not a grid child does nothing.
		/// </summary>
		private void SelectCard(Transform card)
		{
			for (int i = 0; i < cards_grid.transform.childCount; i++)
			{
				if (cards_grid.transform.GetChild(i) == card)
				{
					List<Mission> missions = MissionManager.Instance.MissionsOrderedList;
					Mission mission = missions[i];
				
					if (mission != null)
						FillMenuWithMission(mission);

					break;
				}
			}
		}

		/// <summary>
		/// Card click handler with three outcomes: claim the reward of a completed mission, start
		/// play when the already selected active mission is clicked again, or otherwise just select
		/// the mission. A first click on an active mission therefore only selects it.
		/// </summary>
		public void ClickOnMission(Mission mission)
		{
			if (mission.CurrentState == Mission.State.CompleteAndHasReward)
			{
				SoundManager.PlaySound("Get_Reward");
				// Order matters: the reward is claimed and the first locked mission unlocked
				// before LoadMission(true) restyles the cards. Its 3-second delayed auto-select
				// lets the safe and prize animation play before the selection moves.
				MissionManager.Instance.ClaimReward(mission);

				CharactersAnimations.Instance.ShowMissionClaimAnimations();
		
				MissionManager.Instance.UnlockFirstLockedMission();

				GameCenterManager.UnlockAchievement(mission.Info.GooglePlayID);

				LoadMission(true);

				// Amounts come from the claimed mission's info and stay until a Rewarded mission
				// is shown in the panel.
				prizecoins.text = mission.Info.CoinsReward.ToString();
				prizebattery.text = mission.Info.BatteryReward.ToString();

				mission_safe.SetTrigger("safeOpen");
				mission_safe.SetBool("isOpen", true);
				transform.FindChild("Panel/particle_coins").GetComponent<ParticleSystem>().Play();

				ClaimButtonClickAnimation();

			} else if (mission.CurrentState == Mission.State.ActiveUnlocked && currentSelectedMission == mission)
			{
				SoundManager.PlaySoundUI("Button_Press");
            
				// Menus and character slide animations are hidden first, and the game starts 0.5 s
				// later through Invoke so those transitions can play.
				MenuManager.Instance.HideAll();
				CharactersAnimations.Instance.HideSlideAnimations();
				Invoke("StartGame", 0.5f);
				PlayButtonClickAnimation();
			} else
			{
				SoundManager.PlaySound("Mission_Choose");
				FillMenuWithMission(mission);
			}
		}

		private void StartGame()
		{
			AnalyticsManager.Instance.LogEvent("start_flight_missions_menu");

			GameManager.Instance.PlayGame(false);
		}

		/// <summary>
		/// Each button listener captures that iteration's own mission local, so every card reports
		/// its own mission rather than the last one.
		/// </summary>
		private void CreateMissionsCards()
		{	
			DestroyAllChildren(cards_grid.transform);

			List<Mission> missions = MissionManager.Instance.MissionsOrderedList;
			for (int i = 0; i < missions.Count; i++)
			{
				// Cards are labelled with a three-digit, one-based number; for example, index 11
				// becomes "012".
				string cardIndex = (i + 1).ToString("000");

				Mission mission = missions[i];
				GameObject card = Instantiate(_cardPrefab);
				card.transform.SetParent(cards_grid.transform);
				card.transform.localScale = new Vector3(1f, 1f, 1f);
				card.transform.localPosition = Vector3.zero;
			
				card.transform.FindChild("missionText").GetComponent<TextMeshProUGUI>().text = cardIndex;
			
				card.GetComponent<Button>().onClick.AddListener(() => ClickOnMission(mission));
			
				// The indexer throws if a mission's Icon name has no sprite in MissionIcons.
				Sprite icon = _missionIconsDictionary[mission.Info.Icon];
				
				if (icon != null)
				{
					card.transform.FindChild("icon").GetComponent<Image>().sprite = icon;
				}
			}
		}

		/// <summary>
		/// Requires the grid to hold at least as many cards as there are missions. The mission to
		/// auto-select defaults to the first one, and every later CompleteAndHasReward or
		/// ActiveUnlocked mission replaces it, so the last such mission in the list wins.
		/// </summary>
		public void LoadMission(bool changeSelectionWithDelay = false)
		{
			List<Mission> missions = MissionManager.Instance.MissionsOrderedList;
			missionToSelect = missions[0];
			_activeMissionCard = null;

			for (int i = 0; i < missions.Count; i++)
			{
				Mission mission = missions[i];
				GameObject card = cards_grid.transform.GetChild(i).gameObject;
			
				card.transform.FindChild("container_on").gameObject.SetActive(mission.CurrentState != Mission.State.Locked);
				card.transform.FindChild("container_lock").gameObject.SetActive(mission.CurrentState == Mission.State.Locked);
				card.transform.FindChild("icon").gameObject.SetActive(mission.CurrentState != Mission.State.Locked);
				card.transform.FindChild("btn_claim").gameObject.SetActive(mission.CurrentState == Mission.State.CompleteAndHasReward);
				card.transform.FindChild("completed").gameObject.SetActive(mission.CurrentState == Mission.State.Rewarded);
				card.transform.FindChild("btn_play").gameObject.SetActive(mission.CurrentState == Mission.State.ActiveUnlocked);

				if (mission.CurrentState == Mission.State.ActiveUnlocked)
				{
					// The play button starts at half size and fully transparent; ShowPlayButton
					// tweens it in once this mission is shown in the panel.
					card.transform.FindChild ("btn_play").localScale = Vector3.one * 0.5f;
					card.transform.FindChild ("btn_play").GetComponent<CanvasGroup>().alpha = 0f;
					_activeMissionCard = card;
				}

				if (mission.CurrentState == Mission.State.CompleteAndHasReward || mission.CurrentState == Mission.State.ActiveUnlocked)
					missionToSelect = mission;
			}

			// The 3 s delay applies after a reward claim; otherwise the selection happens on the
			// next frame.
			autoSelectDelay = changeSelectionWithDelay ? 3f : 0f;
			StartCoroutine ("AutoSelectMissionWithDelay");
		}

		/// <summary>
		/// Each button tween is killed before a new one starts, so a show and a hide in quick
		/// succession end at the last requested state.
		/// </summary>
		void ShowPlayButton ()
		{
			if (_activeMissionCard != null)
			{
				Transform playButton = _activeMissionCard.transform.FindChild ("btn_play");
				playButton.DOKill ();
				playButton.DOScale (Vector3.one, 0.5f);
				playButton.GetComponent<CanvasGroup>().DOKill ();
				playButton.GetComponent<CanvasGroup>().DOFade (1f, 0.5f);
			}
		}

		void HidePlayButton ()
		{
			if (_activeMissionCard != null)
			{
				Transform playButton = _activeMissionCard.transform.FindChild ("btn_play");
				playButton.DOKill ();
				playButton.DOScale (Vector3.one * 0.5f, 0.5f);
				playButton.GetComponent<CanvasGroup>().DOKill ();
				playButton.GetComponent<CanvasGroup>().DOFade (0f, 0.5f);
			}
		}

		void PlayButtonClickAnimation ()
		{
			if (_activeMissionCard != null)
			{
				Transform playButton = _activeMissionCard.transform.FindChild ("btn_play");
				playButton.DOKill();
				// A negative punch briefly squashes the button inward for 0.4 s with 3 vibrations.
				playButton.DOPunchScale(-Vector3.one * 0.2f, 0.4f, 3, 1);
			}
		}

		void ClaimButtonClickAnimation ()
		{
			if (_activeMissionCard != null)
			{
				Transform claimButton = _activeMissionCard.transform.FindChild ("btn_claim");
				claimButton.DOKill();
				claimButton.DOPunchScale(-Vector3.one * 0.2f, 0.4f, 3, 1);
			}
		}

		/// <summary>
		/// Started by name so that ChangeSelection can stop it with StopCoroutine; it yields one
		/// frame before applying the delay.
		/// </summary>
		IEnumerator AutoSelectMissionWithDelay()
		{
			yield return null;

			yield return new WaitForSeconds(autoSelectDelay);

			FillMenuWithMission(missionToSelect);
		}

		void DestroyAllChildren(Transform parent)
		{
			for (int i = 0; i < parent.childCount; i++) 
			{
				if (parent.GetChild(i) != null)
					Destroy (parent.GetChild(i).gameObject);
			}
		}

		/// <summary>
		/// Each directional method moves from the current card to the neighbour found by Unity UI
		/// navigation and selects it with a sound. Nothing happens before any mission is shown or
		/// when there is no neighbour.
		/// </summary>
		public void SelectLeftMission()
		{
			Selectable currentObject = GetCurrentSelectable();
			if (currentObject == null)
				return;

			Selectable leftButton = currentObject.FindSelectableOnLeft();
			if (leftButton != null)
			{
				SelectCard(leftButton.transform);
				SoundManager.PlaySound("Mission_Choose");
			}
		}

		public void SelectRightMission()
		{
			Selectable currentObject = GetCurrentSelectable();
			if (currentObject == null)
				return;
		
			Selectable rightButton = currentObject.FindSelectableOnRight();
			if (rightButton != null)
			{
				SelectCard(rightButton.transform);
				SoundManager.PlaySound("Mission_Choose");
			}
		}

		public void SelectDownMission()
		{
			Selectable currentObject = GetCurrentSelectable();
			if (currentObject == null)
				return;
		
			Selectable downButton = currentObject.FindSelectableOnDown();
			if (downButton != null)
			{
				SelectCard(downButton.transform);
				SoundManager.PlaySound("Mission_Choose");
			}
		}

		public void SelectUpMission()
		{
			Selectable currentObject = GetCurrentSelectable();
			if (currentObject == null)
				return;
			Selectable upButton = currentObject.FindSelectableOnUp();

			if (upButton != null)
			{
				SelectCard(upButton.transform);
				SoundManager.PlaySound("Mission_Choose");
			}
		}

		/// <summary>
		/// Returns the first Selectable in the current mission's card, or null before any mission
		/// has been shown.
		/// </summary>
		private Selectable GetCurrentSelectable()
		{
			if (currentSelectedMission == null)
				return null;

			GameObject currentCard = GetCardByMission(currentSelectedMission);
			if (currentCard != null)
				return currentCard.GetComponentInChildren<Selectable>();	

			return null;
		}

		/// <summary>
		/// Maps a mission to its card by list index; returns null when the mission is not in the
		/// list or has no card.
		/// </summary>
		private GameObject GetCardByMission(Mission mission)
		{
			List<Mission> missions = MissionManager.Instance.MissionsOrderedList;
			int index = missions.FindIndex(m => (m == mission));

			Transform missionsGrid = cards_grid.transform;
			if (index >= 0 && index < missionsGrid.childCount)
			{
				return missionsGrid.GetChild(index).gameObject;
			}

			return null;
		}
	}
}
