/*
 * Groups tutorial enemies with a path mesh; Fail or Complete kills them, fades the path and
 * destroys the pack after a delay.
 */
using DG.Tweening;
using UnityEngine;

public class TutorialAvoidablePack : MonoBehaviour
{
	public TutorialEnemy[] Enemies;

	private void Update()
	{
		
	}

	private void KillAllEnemies()
	{
		foreach(var enemy in Enemies)
		{
			enemy.Die();
		}
	}

	public void Fail()
	{
		KillAllEnemies();
		Path.material.DOFade(0, 1.0f);
		Destroy(gameObject, 5.0f);
	}

	public void Complete()
	{
		KillAllEnemies();
		Path.material.DOFade(0, 2.0f);
		Destroy(gameObject, 3.0f);
	}

	public MeshRenderer Path;
}
