/*
 * Owns the in-game popups under this object. The speech bubble, checkbox popup and text popup are
 * Menu components toggled through isOpen, while the stage and combo popups are plain objects
 * switched with SetActive and driven by their Animators. On tvOS the speech bubble and checkbox
 * come from separate _tv children. Timed hiding uses Invoke and CancelInvoke by method name, so a
 * newer show cancels an older pending hide.
 */
using DG.Tweening;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class PopupsManager : MonoBehaviour
{
	public static PopupsManager Instance;
	
	private GameFramework.Menu _speechBubble;
	private GameFramework.Menu _checkboxPopup;
	private GameFramework.Menu _textPopup;
	private GameObject _stagePopup;
	private GameObject _comboPopup;
	private CanvasGroup _comboTextGroup;
	/// <summary>
	/// True between ShowComboPopup and HideComboPopup; a show while it is set plays the hit trigger
	/// instead of reopening.
	/// </summary>
	private bool _comboPopupShown;
	

	public void Awake()
	{
		Instance = this;

		if (GameFramework.CoreSettings.tvOS) {
			_speechBubble = transform.FindChild ("speechBubble_tv").GetComponent<GameFramework.Menu>();
			_checkboxPopup = transform.FindChild ("checkboxPopup_tv").GetComponent<GameFramework.Menu>();
		} else {
			_speechBubble = transform.FindChild ("speechBubble").GetComponent<GameFramework.Menu>();
			_checkboxPopup = transform.FindChild ("checkboxPopup").GetComponent<GameFramework.Menu>();
		}
		_textPopup = transform.FindChild("textPopup").GetComponent<GameFramework.Menu>();
		_stagePopup = transform.FindChild("stagePopup").gameObject;
		_comboPopup = transform.FindChild ("comboPopup").gameObject;
		_comboTextGroup = _comboPopup.transform.FindChild ("Panel/textGroup").GetComponent<CanvasGroup>();
	}

	/// <summary>
	/// Popups are enabled for one frame so their Preload and component setup run while active, then
	/// disabled until they are shown.
	/// </summary>
	private System.Collections.IEnumerator Start ()
	{
		_speechBubble.gameObject.SetActive(true);
		_checkboxPopup.gameObject.SetActive(true);
		_textPopup.gameObject.SetActive(true);

		_speechBubble.Preload();
		_checkboxPopup.Preload();
		_textPopup.Preload();
		_stagePopup.SetActive(true);
		_comboPopup.SetActive (true);

		yield return null;
		_speechBubble.gameObject.SetActive(false);
		_checkboxPopup.gameObject.SetActive(false);
		_textPopup.gameObject.SetActive(false);
        _stagePopup.SetActive(false);
        _comboPopup.SetActive (false);
	}

	public void ShowSpeechBuble(string speech)
	{
		_speechBubble.isOpen = true;
		_speechBubble.transform.FindChild("Panel/textSpeechBubble").GetComponent<TextMeshProUGUI>().text = speech;

		// Removes leftover animation objects from an earlier ShowSpeechBubleWithAnimation; the
		// text object is kept.
		ClearSpeechBuble();

		SoundManager.PlaySound("Assistant_Message");
	}

	void ClearSpeechBuble ()
	{
		Transform panel = _speechBubble.transform.FindChild ("Panel");
		foreach (Transform child in panel)
		{
			if (child.gameObject.name != "textSpeechBubble")
				Destroy (child.gameObject);
		}
	}

	public void ShowSpeechBubleWithAnimation (string speech, GameObject animationObject)
	{
		_speechBubble.isOpen = true;

		SoundManager.PlaySound("Assistant_Message");

		ClearSpeechBuble ();

		Transform panel = _speechBubble.transform.FindChild ("Panel");

		panel.FindChild ("textSpeechBubble").GetComponent <TextMeshProUGUI> ().text = speech;

		// The animation prefab is placed under the panel with an identity local transform and is
		// removed by the next ClearSpeechBuble.
		GameObject animator = Instantiate (animationObject);
		animator.transform.SetParent (panel, false);
		animator.transform.localScale = Vector3.one;
		animator.transform.rotation = Quaternion.identity;
		animator.transform.localPosition = Vector3.zero;
	}

	public void HideSpeechBuble()
	{
		_speechBubble.isOpen = false;
	}
	
	public void ShowCheckBox(string message)
	{
		_checkboxPopup.isOpen = true;
		_checkboxPopup.transform.FindChild("Panel/GameObject/textSpeechCheckPopup").GetComponent<TextMeshProUGUI>().text = message;
	}
	
	public void SetCheckBoxActive(bool active)
	{
		if (active)
		{
			SoundManager.PlaySound("Mission_Completed");
		}
		// Only the inner checkbox_on image is toggled; the surrounding off frame stays visible.
		_checkboxPopup.transform.FindChild("Panel/GameObject/checkbox_off/checkbox_on").GetComponent<Image>().enabled = active;
	}
	
	public void HideCheckBox()
	{
		_checkboxPopup.isOpen = false;
	}
	
	public void ShowTextPopupWithAutoHide(string text)
	{
		// ShowTextPopup cancels any pending hide, so it must run before the new Invoke, or the 2.5
		// s auto-hide would be cancelled at once.
		ShowTextPopup(text);
		Invoke("HideTextPopup", 2.5f);
	}

	public void ShowTextPopup(string text)
	{
		_textPopup.isOpen = true;
		_textPopup.transform.FindChild("Panel/GameObject/textPopupText").GetComponent<TextMeshProUGUI>().text = text;
		CancelInvoke("HideTextPopup");
	}

	public void HideTextPopup()
	{
		_textPopup.isOpen = false;
	}

	public void ShowStagePopup(string stageText, string coinsText)
	{
		_stagePopup.SetActive(true);
		_stagePopup.transform.FindChild("Panel/windowHeaderText").GetComponent<TextMeshProUGUI>().text = stageText;
		_stagePopup.transform.FindChild("Panel/coinsText").GetComponent<TextMeshProUGUI>().text = coinsText;

		_stagePopup.GetComponent<Animator>().SetTrigger("stageOpen");

		CancelInvoke("DisableStagePopup");
		// Repeated calls restart the 5 s timer, so the popup stays until 5 s after the last call.
		Invoke("DisableStagePopup", 5f);
	}

	private void DisableStagePopup()
	{
		_stagePopup.SetActive(false);
	}

	public void SetComboTransparency(float alpha)
	{
		// Quadratic ease-out y = a(2 − a): 0 maps to 0, 0.5 to 0.75 and 1 to 1.
		float y = (float)-(alpha * (alpha - 2.0));
		_comboTextGroup.alpha = y;
	}

	public void ShowComboPopup(string multiplyfier, int coins, bool showAssist)
	{
		_comboPopup.SetActive(true);
		if (!_comboPopupShown)
			_comboPopup.GetComponent<Animator>().SetBool("isOpen", true);
		else
			_comboPopup.GetComponent<Animator>().SetTrigger("isHit");

		_comboPopupShown = true;

		_comboPopup.transform.FindChild("Panel/textGroup/x").GetComponent<TextMeshProUGUI>().text = multiplyfier;
		_comboPopup.transform.FindChild("Panel/comboPrize").GetComponent<TextMeshProUGUI>().text = coins.ToString();
		_comboPopup.transform.FindChild("Panel/comboParticles").GetComponent<ParticleSystem>().Play();
		_comboTextGroup.alpha = 1f;

		if (showAssist)
		{
			_comboPopup.transform.FindChild("assist_spawn/assist").GetComponent<Animation>().Play("a_toasty");
			SoundManager.PlaySound("toasty");
		}

		// Cancels a pending disable from HideComboPopup, so a combo shown within 2 s of a hide
		// stays active.
		CancelInvoke("DisableComboPopup");
	}

	public void HideComboPopup()
	{
		_comboPopupShown = false;
		_comboPopup.GetComponent<Animator>().SetBool("isOpen", false);

		CancelInvoke("DisableComboPopup");
		// The 2 s delay lets the close animation play before the object is deactivated.
		Invoke("DisableComboPopup", 2f);
	}

	public bool IsComboPopupShown()
	{
		return _comboPopupShown;
	}
	
	private void DisableComboPopup()
	{
		_comboPopup.SetActive(false);
	}
}
