/*
 * Keeps respawning one creature prefab near its own position, depending on how far away the player
 * is. A coroutine waits until an area is loaded and then checks once a second. It spawns when no
 * instance exists and the player is in range. It silently kills an instance that has drifted far
 * from a distant player. With UseSingleSpawnKey, the spawned creature carries a scene-and-position
 * flag key, and a saved flag stops the spawner for good.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;

public class CreatureSpawner : Mechanic {
	public Creature Prefab = null;
	public Creature instance = null;
	public bool isInstanceNull = false;
	public int noTimesSpawned = 0;
	public float lastSpawnTimestamp = 0f;
	public bool UseSingleSpawnKey = false;
	public float waitSpawnTimeSeconds = 90f;
	public int minFirstTimeSpawnDistance = 200;
	public int minSpawnDistance = 500;
	public int maxSpawnDistance = 1000;
	public int maxLiveDistance = 1000;

	public string generateKey(string sceneName) {
		return sceneName + ".enemyspawner." + Position2d();
	}

	void Start() {
		StartCoroutine(spawnCoroutine());
	}

	private IEnumerator spawnCoroutine() {
		while (CoreSystems.GameMaster.CurrentArea == null) {
			yield return new WaitForEndOfFrame();
		}

		bool singleSpawnKeyState = false;
		string key = generateKey(CoreSystems.GameMaster.CurrentArea.SceneName);
		if (UseSingleSpawnKey) {
			singleSpawnKeyState = CoreSystems.GameDataUtil.getFlagState(key);
		}

		GameObject player = CoreSystems.GameMaster.PlayerObject;
		// When the single-spawn flag is already saved, this loop never runs. The player object is
		// looked up only once, before the loop.
		while (!singleSpawnKeyState) {
			if (player != null) {
				float distance = (transform.position - player.transform.position).magnitude;
				// A destroyed Unity creature compares equal to null here, so the spawner re-arms
				// after its instance dies.
				if (instance == null) {
					isInstanceNull = true;
					bool timeToSpawn = false;
					// The first spawn only needs the player between minFirstTimeSpawnDistance and
					// maxSpawnDistance, which is 200 to 1000 by default. Later spawns need 500 to
					// 1000 and waitSpawnTimeSeconds since the last spawn. Until the first spawn,
					// the timestamp keeps following the current time.
					if (noTimesSpawned > 0) {
						if (distance < maxSpawnDistance && distance > minSpawnDistance && (lastSpawnTimestamp + waitSpawnTimeSeconds < Time.realtimeSinceStartup)) {
							timeToSpawn = true;
						}
					} else {
						if (distance < maxSpawnDistance && distance  > minFirstTimeSpawnDistance) {
							timeToSpawn = true;
						} else {
							lastSpawnTimestamp = Time.realtimeSinceStartup;
						}
					}

					if (timeToSpawn) {
						instance = (Creature)Instantiate(Prefab, transform.position, transform.rotation);
						lastSpawnTimestamp = Time.realtimeSinceStartup;
						noTimesSpawned++;
						if (UseSingleSpawnKey) {
							// The instance sets the flag when it dies, and this spawner stops
							// right after spawning.
							instance.SetKey(key);
							singleSpawnKeyState = true;
							break;
						}
					}
				} else {
					isInstanceNull = false;
					float instanceDistance = (instance.transform.position - player.transform.position).magnitude;
					// Despawning needs both the instance beyond maxLiveDistance from the player
					// and the spawner beyond maxSpawnDistance. Single-key spawns are never
					// despawned.
					if (instanceDistance > maxLiveDistance) {
						if (distance > maxSpawnDistance) {
							if (!UseSingleSpawnKey) {
								instance.Kill(true);
								lastSpawnTimestamp = -waitSpawnTimeSeconds; // remove the kill timer
							}
						}
					}
				}
			}
			yield return new WaitForSeconds(1);
		}
		Debug.Log("enemy spawner end");
	}
}
