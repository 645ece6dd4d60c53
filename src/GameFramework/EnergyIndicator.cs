/*
 * Shows the player's energy as a row of slot objects and plays DOTween pulses on the indicator.
 * UpdateSlotCount activates as many slots as the Energy upgrade's current value. UpdateValue
 * lights slots up to PlayerController's Energy and flashes the last lit one. OnEnable runs these
 * two in that order because UpdateValue skips inactive slots. Every pulse method kills the running
 * transform tweens first, so the latest call wins.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace GameFramework
{
    public class EnergyIndicator : MonoBehaviour
    {
        public static EnergyIndicator Instance;

        public List<Transform> Slots = new List<Transform>();

        public void Awake()
        {
            Instance = this;
        }

        public void OnEnable()
        {
            UpdateSlotCount();
            UpdateValue();
        }

        public void UpdateValue()
        {
            int energyValue = PlayerController.Instance.Energy;
            for (int i = 0; i < Slots.Count; i++)
            {
                GameObject slot = Slots[i].gameObject;

                if (slot.activeSelf)
                {
                    // With energy 3, slots 0 to 2 are lit and only slot 2 has energyFlash set;
                    // with energy 0, no slot is lit or flashing.
                    slot.transform.FindChild("energy_on").GetComponent<Image>().enabled = (i < energyValue);
                    slot.transform.FindChild("energy_flash").GetComponent<Animator>().SetBool("energyFlash", (i + 1) == energyValue);
                }
            }
        }

        public void UpdateSlotCount()
        {
            // The cast truncates the upgrade value, so 4.9 gives 4 slots; an upgrade value above
            // the list count still shows only the slots in the list.
            var maxEnergy = (int)UpgradeManager.Instance.GetUpgrade(Upgrade.UpgradeType.Energy).GetCurrentValue();
            for (int i = 0; i < Slots.Count; i++)
            {
                Slots[i].gameObject.SetActive((i < maxEnergy));
            }
        }

        public void ShowNoEnergy()
        {
            var energyImage = transform.GetComponent<Image>();

            // The indicator turns red and enlarged at once, holds for 1 s, then returns to white
            // and normal scale over 1 s.
            energyImage.DOKill();
            energyImage.color = Color.red;
            energyImage.DOColor(Color.white, 1f).SetDelay(1f);

            transform.DOKill();
            transform.localScale = Vector3.one * 1.3f;
            transform.DOScale(Vector3.one, 1f).SetDelay(1f);
        }

        public void ShowBigEnergy()
        {
            // Killing the transform tweens also cancels a pending scale-back from ShowNoEnergy.
            transform.DOKill();
            transform.DOScale(Vector3.one * 1.3f, 1f);
        }

        public void HideBigEnergy()
        {
            transform.DOKill();
            transform.DOScale(Vector3.one, 1f);
        }
    }
}
