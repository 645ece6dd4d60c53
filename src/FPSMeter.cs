/*
 * Shows frame statistics in a TextMeshPro label. Update computes each frame's rate from real time
 * and keeps a minimum, which resets five seconds after its latest drop. A coroutine counts the
 * frames in each second of unscaled time as the average. GCTime is static and only displayed here.
 */
using UnityEngine;

using System.Collections;

using TMPro;

public class FPSMeter : MonoBehaviour
{
	private TextMeshProUGUI _mesh;

	private float _averageFPS;

	private float _minFPS;

	private float _FPS;

	private float _timer;

	public static float GCTime;

	public void Awake()
	{
		_mesh = GetComponent<TextMeshProUGUI>();

		_averageFPS = 0f;

		_minFPS = 1000f;
	}

	public void OnEnable()
	{
		StartCoroutine("FPSAverage");
	}

	public void OnDisable()
	{
		StopCoroutine("FPSAverage");
	}

	private void Update()
	{
		// On the first frame _timer is zero, so this divides by the whole time since startup.
		_FPS = 1f / (Time.realtimeSinceStartup - _timer);

		if (_FPS < _minFPS)
		{
			_minFPS = _FPS;

			CancelInvoke("FPSMinReset");

			Invoke("FPSMinReset", 5f);
		}

		_mesh.text = string.Format("FPS = {0:F1}\nAverage FPS={1}\nMin FPS={2}\nGCTime={3}", _FPS, _averageFPS, _minFPS, GCTime);

		_timer = Time.realtimeSinceStartup;
	}

	private IEnumerator FPSAverage()
	{
		while (true)
		{
			var timer = 1f;

			int frame = Time.frameCount;

			while (timer > 0f)
			{
				timer -= Time.unscaledDeltaTime;

				yield return null;
			}

			// This is a frame count, e.g. 58 frames in that second gives 58.
			_averageFPS = Time.frameCount - frame;
		}
	}

	private void FPSMinReset()
	{
		_minFPS = 1000f;
	}
}
