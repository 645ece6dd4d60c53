/*
 * Spawns the named particle effect from the "Effects" pool, restarts it from a cleared state, and
 * despawns it after timeToLive seconds.
 */
using PathologicalGames;

using UnityEngine;

public static class EffectsManager
{
	public static void PlayEffect(string effect, Vector3 position, Quaternion rotation, float timeToLive)
	{
		SpawnPool pool = PoolManager.Pools["Effects"];

		Transform transform = pool.Spawn(effect, position, rotation);

		ParticleSystem effectPs = transform.GetComponent<ParticleSystem>();

		effectPs.Clear(true);

		effectPs.Play();

		pool.Despawn(transform, timeToLive);
	}
}
