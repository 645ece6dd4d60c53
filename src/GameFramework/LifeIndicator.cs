/*
 * Shows the player's lives as a row of slot objects: UpdateSlotCount activates as many slots as
 * the Lives upgrade's current value, and UpdateValue lights the life_on image in the first Life of
 * those slots. Both run on every enable, slot count first, so the value pass only touches active
 * slots.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace GameFramework
{	
	public class LifeIndicator : MonoBehaviour 
	{
		public static LifeIndicator Instance;

		public List<Transform>	Slots = new List<Transform>();
	
		public void Awake()
		{
			Instance = this;
		}

		public void OnEnable()
		{
			UpdateSlotCount();
			UpdateValue();
		}
	
		public void UpdateValue ()
		{
            int lifeCount = 0;
            
            if (PlayerController.Instance != null)
                lifeCount = PlayerController.Instance.Life;

            for (int i = 0; i < Slots.Count; i++)
            {
                var item = Slots[i].gameObject;
                if (item.activeSelf)
                {
                    // For example, with Life 2 and three active slots, slots 0 and 1 show life_on
                    // and slot 2 hides it; with no player, lifeCount stays 0 and all are off.
                    item.transform.FindChild("life_on").GetComponent<Image>().enabled = i < lifeCount;
                }
            }
        }
	  
		public void UpdateSlotCount()
		{
			int	currentLifes = (int)UpgradeManager.Instance.GetUpgrade(Upgrade.UpgradeType.Lives).GetCurrentValue();

			for (int i = 0; i < Slots.Count; i++)
			{
				Slots[i].gameObject.SetActive(i < currentLifes);
			}
		}
	}
}
