/*
 * Shows one of three background objects and tweens the scene's ambient light, fog colour and fog
 * distance through DOTween on RenderSettings. Awake registers the instance and caches three lights
 * under the object named "Lights", and Start shows background 1. When UpdateCurrentLight is called
 * outside a tunnel, the current background number picks the light model, and ChangeLight then
 * tweens colours over two seconds. A red hurt flash suspends the ambient tween and reapplies the
 * light model when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using GameFramework;
using UnityEngine;
using DG.Tweening;

public class Background : MonoBehaviour
{
	#region Enums

	private enum LightModel
	{
		MainMenu,
		Tunnel,
		Back1,
		Back2,
		Back3
	};

	#endregion

	#region Variables

	/// <summary>
	/// Set in Awake, so it is only valid after this object has awoken.
	/// </summary>
	public static Background Instance;
	public GameObject Background1;
	public GameObject Background2;
	public GameObject Background3;

	private Transform fillLight;
	private Transform rimLight;
	private Transform barrelLight;

	/// <summary>
	/// Kept between 1 and 3 by SetNextBackground and SetBackground, and it selects both the visible
	/// object and the light model.
	/// </summary>
	private int _currentBackground;
	private bool _hurtAnimationInProgress;
	private LightModel _currentLightModel;

	#endregion

	#region Unity Callbacks

	public void Awake()
	{
		Instance = this;
		_currentBackground = 1;
		_currentLightModel = LightModel.MainMenu;

		GameObject lights = GameObject.Find("Lights");

		fillLight = lights.transform.FindChild("mm_fillLight");
		rimLight = lights.transform.FindChild("mm_rimLight");
		barrelLight = lights.transform.FindChild("barrel_light");
	}

	void Start()
	{
		ChangeBackground();
	}
	#endregion

	private void ChangeBackground()
	{
		Background1.SetActive(_currentBackground == 1);
		Background2.SetActive(_currentBackground == 2);
		Background3.SetActive(_currentBackground == 3);

		if (_currentBackground == 2)
		{
			SetBackgroundPosition(Background2);
		}

		if (_currentBackground == 3)
		{
			SetBackgroundPosition(Background3);
		}
	}

	private void SetBackgroundPosition(GameObject background)
	{
		// Only backgrounds 2 and 3 are moved, to 12 units below the camera; a camera at y 40 puts
		// them at y 28.
		background.transform.position = new Vector3(0, MainCamera.Instance.transform.position.y - 12, 0);
	}

	public void SetNextBackground()
	{
		_currentBackground++;

		// Stops at the last background instead of wrapping back to 1.
		if (_currentBackground > 3)
		{
			_currentBackground = 3;
		}

		ChangeBackground();
	}

	public void SetBackground(int backgroundNumber)
	{
		_currentBackground = Mathf.Clamp(backgroundNumber, 1, 3);
		ChangeBackground();
	}

	#region Lights

	public void UpdateCurrentLight(bool tunnel)
	{
		if (tunnel)
		{
			_currentLightModel = LightModel.Tunnel;
		}
		else
		{
			switch (_currentBackground)
			{
				case 1:
					_currentLightModel = LightModel.Back1;
					break;
				case 2:
					_currentLightModel = LightModel.Back2;
					break;
				case 3:
					_currentLightModel = LightModel.Back3;
					break;
			}
		}

		ChangeLight();
	}

	public void SetGamePlayFogSettings()
	{
		barrelLight.GetComponent<Light>().DOIntensity(1f, 2f);
		fillLight.GetComponent<Light>().DOIntensity(0, 2);
		rimLight.GetComponent<Light>().DOIntensity(0, 2);
		// Killing by id keeps a repeated call from running two competing fog-distance tweens.
		DOTween.Kill("FogDistance");
		DOTween.To(() => RenderSettings.fogEndDistance, x => RenderSettings.fogEndDistance = x, 13000f, 2f).SetTarget("FogDistance");
	}

	public void PlayHurtLightAnimation()
	{
		DOTween.Kill("LightAmbient");

		// Stopping by name before starting restarts a flash already running from its first step.
		StopCoroutine("HurtLights");
		StartCoroutine("HurtLights");
	}

	private IEnumerator HurtLights()
	{
		_hurtAnimationInProgress = true;
		Color original = RenderSettings.ambientLight;
		RenderSettings.ambientLight = Color.red;
		yield return new WaitForSeconds(0.1f);
		RenderSettings.ambientLight = original;
		yield return new WaitForSeconds(0.1f);
		RenderSettings.ambientLight = Color.red;
		yield return new WaitForSeconds(0.1f);
		RenderSettings.ambientLight = original;
		_hurtAnimationInProgress = false;
		// Now that the flag is cleared, this restarts the ambient tween it skipped.
		UpdateCurrentLight(_currentLightModel == LightModel.Tunnel);
	}

	private void ChangeLight()
	{
		Color lightColor = Color.white;
		Color fogColor = Color.white;

		switch (_currentLightModel)
		{
			// The main menu keeps white for both ambient and fog.
			case LightModel.MainMenu:
				break;
			case LightModel.Tunnel:
				lightColor = new Color32(112, 121, 122, 255);
				break;
			case LightModel.Back1:
				lightColor = new Color32(127, 146, 195, 255);
				fogColor = new Color32(243, 255, 255, 255);
				break;
			case LightModel.Back2:
				lightColor = new Color32(110, 120, 200, 255);
				fogColor = new Color32(141, 227, 255, 255);
				break;
			case LightModel.Back3:
				lightColor = new Color32(164, 128, 255, 255);
				fogColor = new Color32(71, 65, 234, 255);
				RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, new Color32(71, 65, 234, 255), 1f * Time.deltaTime);
				break;
		}

		// During the flash the ambient tween is skipped so it cannot overwrite the red, while fog
		// still tweens.
		if (!_hurtAnimationInProgress) {
			DOTween.Kill ("LightAmbient");
			DOTween.To (() => RenderSettings.ambientLight, x => RenderSettings.ambientLight = x, lightColor, 2f).SetTarget ("LightAmbient");
		}

		DOTween.Kill("LightFog");
		DOTween.To(() => RenderSettings.fogColor, x => RenderSettings.fogColor = x, fogColor, 2f).SetTarget("LightFog");
	}

	#endregion
}
