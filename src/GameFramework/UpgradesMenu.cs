/*
 * Drives the upgrade screen for lives, energy, rocket and magnet upgrades. Awake caches the
 * panel's child transforms. Each Show method sets current_upgrade and calls SwitchToTab, which
 * highlights the tab, fills in the description and progress icons, and picks which buy button to
 * show. ClickOnBuyButton acts on the button type that SwitchToTab last stored: it buys, goes to
 * the shop or does nothing, then logs analytics. Coins and levels are read from and written to the
 * shared store data and UpgradeManager.
 */
namespace GameFramework
{
	using I2.Loc;
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections.Generic;
	using System;
	using TMPro;
	using Object = UnityEngine.Object;

	public class UpgradesMenu : Menu
	{
		/// <summary>
		/// Five progress slots found in Awake. SetUpgradeProgress compares each slot's index with
		/// the current upgrade level.
		/// </summary>
		private List<Transform> itemList = new List<Transform>();

		/// <summary>
		/// Written only by SetBuyButtonType, so it always matches the visible button when
		/// ClickOnBuyButton reads it.
		/// </summary>
		private BuyButtonType currentBuyButtonType;

		public GameObject DefaultSelection;

		private Image btn_health;

		private Image btn_energy;

		private Image btn_rocket;

		private Image btn_magnet;

		protected TextMeshProUGUI description;

		private Transform btn_upgrade_buy;

		private Transform btn_locked;

		private Transform group_upgrade;

		private Transform btn_upgrade_locked;

		/// <summary>
		/// Starts as Lives in Awake and is replaced by each Show method before SwitchToTab reads
		/// it.
		/// </summary>
		private Upgrade current_upgrade;

		public static UpgradesMenu Instance;

		public void Awake()
		{
			// Static reference; if several instances wake, the last one assigned is kept.
			UpgradesMenu.Instance = this;

			// These paths must match the prefab hierarchy. FindChild returns null for a missing
			// child, and the GetComponent call after it then throws.
			Transform panel = transform.FindChild("Panel/tabs_group_on");

			description = transform.FindChild("Panel/upgrDisclamerText").GetComponent<TextMeshProUGUI>();

			btn_health = panel.FindChild("container1/health").GetComponent<Image>();

			// The energy tab object is named rocketjump and the rocket tab object is named cannon.
			// CheckSelectionAndShowTab matches on these same names.
			btn_energy = panel.FindChild("container2/rocketjump").GetComponent<Image>();

			btn_rocket = panel.FindChild("container3/cannon").GetComponent<Image>();

			btn_magnet = panel.FindChild("container4/magnet").GetComponent<Image>();

			btn_upgrade_buy = transform.FindChild("Panel/btnUpgradeBuy");

			btn_locked = transform.FindChild("Panel/btnLocked");

			btn_upgrade_locked = transform.FindChild("Panel/btnUpgradeBuyLocked");

			group_upgrade = transform.FindChild("Panel/upgrIcons_group");

			itemList.Add(group_upgrade.FindChild("1"));

			itemList.Add(group_upgrade.FindChild("2"));

			itemList.Add(group_upgrade.FindChild("3"));

			itemList.Add(group_upgrade.FindChild("4"));

			itemList.Add(group_upgrade.FindChild("5"));

			// Requires UpgradeManager.Instance to be set before this Awake runs.
			current_upgrade = UpgradeManager.Instance.GetUpgrade(Upgrade.UpgradeType.Lives);
		}

		/// <summary>
		/// Combines two flags into one analytics value. For example, an upgrade available and one
		/// type affordable gives yes_enough_money, while nothing available and nothing affordable
		/// gives no_no_money.
		/// </summary>
		private string _getUpgradesAvailableParameter()
		{
			string parameter = UpgradeManager.Instance.IsAnyUpgradeAvailable() ? "yes" : "no";

			int affordableCount = 0;

			affordableCount += UpgradeManager.Instance.IsEnoughMoneyForUpgrade(Upgrade.UpgradeType.Lives) ? 1 : 0;

			affordableCount += UpgradeManager.Instance.IsEnoughMoneyForUpgrade(Upgrade.UpgradeType.Energy) ? 1 : 0;

			affordableCount += UpgradeManager.Instance.IsEnoughMoneyForUpgrade(Upgrade.UpgradeType.Magnet) ? 1 : 0;

			affordableCount += UpgradeManager.Instance.IsEnoughMoneyForUpgrade(Upgrade.UpgradeType.Rocket) ? 1 : 0;

			// Only whether at least one of the four types is affordable matters, not how many.
			parameter += affordableCount > 0 ? "_enough_money" : "_no_money";

			return parameter;
		}

		protected override void OnActivated()
		{
			base.OnActivated();

			// Order matters: LoadUpgrades redraws the tab, the default selection is then applied,
			// and CheckSelectionAndShowTab reads the event system's current selection afterwards
			// to pick the tab.
			LoadUpgrades();

			MenuManager.Instance.ChangeSelection(DefaultSelection);

			CheckSelectionAndShowTab();

			Dictionary<string, string> parameters = new Dictionary<string, string>
			{
				{
					"upgrades_available",
					_getUpgradesAvailableParameter()
				}
			};

			AnalyticsManager.Instance.LogEventWithParameters("menu_upgrades_open", parameters);
		}

		protected override bool OnBackPressed()
		{
			SoundManager.PlaySoundUI("Window_Close");

			MenuManager.Instance.GoToMainMenu();

			return true;
		}

		public void LoadUpgrades()
		{
			// Redraws without the choose sound. The newSign marker on each tab is shown only when
			// that upgrade is available. BuyCurrentUpgrade also calls this to refresh the screen
			// after a purchase.
			this.SwitchToTab(false);

			btn_health.transform.FindChild("newSign").gameObject.SetActive(UpgradeManager.Instance.IsUpgradeAvailable(Upgrade.UpgradeType.Lives));

			btn_energy.transform.FindChild("newSign").gameObject.SetActive(UpgradeManager.Instance.IsUpgradeAvailable(Upgrade.UpgradeType.Energy));

			btn_rocket.transform.FindChild("newSign").gameObject.SetActive(UpgradeManager.Instance.IsUpgradeAvailable(Upgrade.UpgradeType.Rocket));

			btn_magnet.transform.FindChild("newSign").gameObject.SetActive(UpgradeManager.Instance.IsUpgradeAvailable(Upgrade.UpgradeType.Magnet));
		}

		/// <summary>
		/// Recomputes everything shown for current_upgrade, so it has to run again whenever
		/// current_upgrade, coins or levels change.
		/// </summary>
		private void SwitchToTab(bool isPlaySound = true)
		{
			if (isPlaySound)
			{
				SoundManager.PlaySound("Upgrade_Choose");
			}
			
			// Only the selected tab's Image stays enabled, which marks the active tab.
			btn_health.enabled = (current_upgrade.UpgradeTp == Upgrade.UpgradeType.Lives);
			
			btn_energy.enabled = (current_upgrade.UpgradeTp == Upgrade.UpgradeType.Energy);
			
			btn_rocket.enabled = (current_upgrade.UpgradeTp == Upgrade.UpgradeType.Rocket);
			
			btn_magnet.enabled = (current_upgrade.UpgradeTp == Upgrade.UpgradeType.Magnet);

			switch (current_upgrade.UpgradeTp)
			{
				case Upgrade.UpgradeType.Lives:
				{
					this.description.text = ScriptLocalization.Get("upgrade_life_description");
					break;
				}
				case Upgrade.UpgradeType.Energy:
				{
					this.description.text = ScriptLocalization.Get("upgrade_energy_description");
					break;
				}
				case Upgrade.UpgradeType.Rocket:
					this.description.text = ScriptLocalization.Get("upgrade_rocket_description");
					break;
				// Any type other than Lives, Energy or Rocket falls through to the magnet text.
				default:
				{
					this.description.text = ScriptLocalization.Get("upgrade_magnet_description");
					break;
				}
			}

			ExperienceHelper experienceHelper = new ExperienceHelper();

			StoreData.GameState gameState = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>();
			// The hero level comes from stored experience and is compared with the level the next
			// grade requires.
			int levelByExp = experienceHelper.GetLevelByExp(gameState.Experience);

			int coins = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().Coins;

			int nextRequiredHeroLevel = this.current_upgrade.GetNextRequiredHeroLevel();

			int nextCost = this.current_upgrade.GetNextCost();

			var currentUpgradeLevel = UpgradeManager.GetCurrentUpgradeLevel(current_upgrade.UpgradeTp);

			SetUpgradeProgress(currentUpgradeLevel);

			// A button appears only below the top grade. With GetGradesCount() of 5, levels 0 to 3
			// can still be upgraded, and level 4 shows no button.
			if (currentUpgradeLevel < current_upgrade.GetGradesCount() - 1)
			{
				// Hero level is checked before coins, so a level that is too low shows Locked even
				// if the player has enough coins.
				if (levelByExp >= nextRequiredHeroLevel)
				{
					if (coins >= nextCost)
					{
						SetBuyButtonType(BuyButtonType.Buy);
						
						btn_upgrade_buy.FindChild("Text").GetComponent<TextMeshProUGUI>().text = nextCost.ToString();
					}
					else
					{
						SetBuyButtonType(BuyButtonType.NoCoins);
						
						btn_upgrade_locked.FindChild("Text").GetComponent<TextMeshProUGUI>().text = nextCost.ToString();
					}
				}
				else
				{
					SetBuyButtonType(BuyButtonType.Locked);

					string upgradeLockedButtonTextTemplate = ScriptLocalization.Get("upgrade_locked_button_text");

					// The localized template's {0} is filled with the required hero level, e.g. 7.
					var upgradeLockedButtonText = string.Format(upgradeLockedButtonTextTemplate, nextRequiredHeroLevel);

					this.btn_locked.FindChild("Text").GetComponent<TextMeshProUGUI>().text = upgradeLockedButtonText;
				}
			}
			else
			{
				SetBuyButtonType(BuyButtonType.NoButton);
			}
		}

		/// <summary>
		/// At most one of the three buttons is active. NoButton hides all three.
		/// </summary>
		private void SetBuyButtonType(BuyButtonType newType)
		{
			this.btn_upgrade_buy.gameObject.SetActive(newType == BuyButtonType.Buy);

			this.btn_locked.gameObject.SetActive(newType == BuyButtonType.Locked);

			this.btn_upgrade_locked.gameObject.SetActive(newType == BuyButtonType.NoCoins);

			this.currentBuyButtonType = newType;
		}

		/// <summary>
		/// Example with upgradeLevel 2: slots 0 and 1 show the upgrade icon, slot 2 shows the
		/// unlockable image with its particles playing, and slots 3 and 4 show the locked image.
		/// With 5 or more, all slots show the icon.
		/// </summary>
		private void SetUpgradeProgress(int upgradeLevel)
		{
			for (int i = 0; i < this.itemList.Count; i++)
			{
				Transform item = this.itemList[i];

				if (i < upgradeLevel)
				{
					item.FindChild("upgrade_icon").GetComponent<Image>().enabled = true;

					item.FindChild("locked_upgrade").GetComponent<Image>().enabled = false;

					item.FindChild("unlockable").GetComponent<Image>().enabled = false;

					item.FindChild("unlockable/unlock_particles").GetComponent<ParticleSystem>().Stop();
				}
				else
				{
					if (i == upgradeLevel)
					{
						item.FindChild("upgrade_icon").GetComponent<Image>().enabled = false;

						item.FindChild("locked_upgrade").GetComponent<Image>().enabled = false;

						item.FindChild("unlockable").GetComponent<Image>().enabled = true;

						item.FindChild("unlockable/unlock_particles").GetComponent<ParticleSystem>().Play();
					}
					else
					{
						if (i > upgradeLevel)
						{
							item.FindChild("upgrade_icon").GetComponent<Image>().enabled = false;

							item.FindChild("locked_upgrade").GetComponent<Image>().enabled = true;

							item.FindChild("unlockable").GetComponent<Image>().enabled = false;

							item.FindChild("unlockable/unlock_particles").GetComponent<ParticleSystem>().Stop();
						}
					}
				}
			}
		}

		/// <summary>
		/// The Show methods play the choose sound, unlike the silent redraw in LoadUpgrades.
		/// </summary>
		public void ShowHealth()
		{
			current_upgrade = UpgradeManager.Instance.GetUpgrade(Upgrade.UpgradeType.Lives);

			this.SwitchToTab(true);
		}

		public void ShowEnergy()
		{
			current_upgrade = UpgradeManager.Instance.GetUpgrade(Upgrade.UpgradeType.Energy);

			this.SwitchToTab(true);
		}

		public void ShowRocket()
		{
			current_upgrade = UpgradeManager.Instance.GetUpgrade(Upgrade.UpgradeType.Rocket);

			this.SwitchToTab(true);
		}

		public void ShowMagnet()
		{
			current_upgrade = UpgradeManager.Instance.GetUpgrade(Upgrade.UpgradeType.Magnet);

			this.SwitchToTab(true);
		}

		public void ClickOnBuyButton()
		{
			// Uses the type chosen by the last SwitchToTab; level and coins are not checked again
			// here.
			BuyButtonType buyButtonType = this.currentBuyButtonType;

			switch (buyButtonType)
			{
				case BuyButtonType.Locked:
					{
						NotAvailableNow();
						break;
					}
				case BuyButtonType.NoCoins:
					{
						NotEnoughCoins();

						break;
					}
				case BuyButtonType.Buy:
					{
						BuyCurrentUpgrade();
						break;
					}
				case BuyButtonType.NoButton:
					{
						break;
					}
			}

			// This runs after BuyCurrentUpgrade, so the level read below is the value after
			// IncUpgradeLevel.
			if (buyButtonType == BuyButtonType.Buy)
			{
				Dictionary<string, string> parameters = new Dictionary<string, string>
			{
				{
					"mission_completed",
					MissionManager.Instance.GetCurrentMission().Order.ToString()
				}
			};

				var currentUpgradeLevel = UpgradeManager.GetCurrentUpgradeLevel(this.current_upgrade.UpgradeTp);

				// The enum name goes into the event name, e.g. Lives at level 2 gives
				// upgrade_new_typeLives_level2_purchased.
				var upgrageLevelName = string.Format("upgrade_new_type{0}_level{1}_purchased", this.current_upgrade.UpgradeTp.ToString(), currentUpgradeLevel);

				AnalyticsManager.Instance.LogEventWithParameters(upgrageLevelName, parameters);
			}
			else
			{
				if (buyButtonType == BuyButtonType.NoCoins)
				{
					// Adding 1 names the level the player tried to buy, because no purchase
					// happened.
					var currentUpgradeLevel = UpgradeManager.GetCurrentUpgradeLevel(this.current_upgrade.UpgradeTp) + 1;

					var upgrageLevelName = string.Format("upgrade_type{0}_level{1}", this.current_upgrade.UpgradeTp.ToString(), currentUpgradeLevel);

					var dictionary = new Dictionary<string, string>
					{
						{
							"mission_completed",
							MissionManager.Instance.GetCurrentMission().Order.ToString()
						},
						{
							"upgrade",
							upgrageLevelName
						}
					};

					AnalyticsManager.Instance.LogEventWithParameters("upgrade_new_purchase_not_enough_coins", dictionary);
				}
			}
		}

		private void BuyCurrentUpgrade()
		{
			SoundManager.PlaySoundUI("Upgrade_Activate");

			// GetNextCost is read before IncUpgradeLevel, the same order SwitchToTab used when it
			// showed the price.
			StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().Coins -= current_upgrade.GetNextCost();

			UpgradeManager.IncUpgradeLevel(this.current_upgrade.UpgradeTp);

			// Runs after both the coin and level changes, so the store data pool holds both when
			// it is dumped.
			StoreDataSingleton.GetInstance().StoreDataPool.Dump();

			Animator animator = transform.GetComponent<Animator>();

			// The Animator is optional; the trigger fires only if one is attached.
			if (animator != null)
			{
				animator.SetTrigger("upgr");
			}

			CharactersAnimations.Instance.ShowBuyUpgradesAnimations();

			// Redraws the tab so the icons, newSign markers and button reflect the new level and
			// coin count.
			LoadUpgrades();
		}

		private void NotAvailableNow() { }

		private void NotEnoughCoins()
		{
			SoundManager.PlaySoundUI("Button_Press");

			MenuManager.Instance.GoToShop();
		}

		/// <summary>
		/// Maps the selected object's name to a tab. A null selection leaves the tab unchanged. Any
		/// other name, including health, shows Lives.
		/// </summary>
		public void CheckSelectionAndShowTab()
		{
			GameObject currentSelectedGameObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

			if (currentSelectedGameObject == null)
			{
				return;
			}

			if (currentSelectedGameObject.name == "rocketjump")
			{
				this.ShowEnergy();

				return;
			}

			if (currentSelectedGameObject.name == "cannon")
			{
				this.ShowRocket();
			}
			else
			{
				if (currentSelectedGameObject.name == "magnet")
				{
					this.ShowMagnet();
				}
				else
				{
					this.ShowHealth();
				}
			}
		}

		/// <summary>
		/// Which buy-area button is shown. NoButton means the upgrade is already at its top grade.
		/// </summary>
		private enum BuyButtonType
		{
			Locked,
			NoCoins,
			Buy,
			NoButton
		}
	}
}
