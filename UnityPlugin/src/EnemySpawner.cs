/*
 * Spawns one enemy at a marker when a CuteRioter enters the trigger. A spawned character chases
 * the rioters' mean point and is registered as an active cop.
 */
using UnityEngine;

public class EnemySpawner:MonoBehaviour
{
	public GameObject baseEnemy;
	public GameObject prefabEnemyToSpawn;
	public GameObject spawnPosition;
    public bool checkZeroLaser = true;

	public void OnTriggerEnter (Collider other)
	{
        
		// While the spawned enemy exists, no other spawns happen. A destroyed Unity object
		// compares equal to null, so spawning can happen again after it is gone.
		if (baseEnemy == null) {
            // With checkZeroLaser set, spawning waits until the player has no ammo left.
            if (!checkZeroLaser || (checkZeroLaser && PlayerController.instance.ammoleft <= 0))
            {
                if (other.GetComponent<CuteRioter>())
                {
                    
                    GameObject enemyToSpawn = (GameObject)Instantiate(prefabEnemyToSpawn, spawnPosition.transform.position, spawnPosition.transform.rotation);
                    enemyToSpawn.transform.position = spawnPosition.transform.position;
                    if (enemyToSpawn.GetComponent<CuteCharacters>())
                    {
                        CuteCharacters c2 = enemyToSpawn.GetComponent<CuteCharacters>();

                        c2.Attack(other.gameObject);
                        c2.GoTo(PlayerController.meanPointRioters);
                        c2.crowdChase = true;

                        PlayerController.copsActive.Add(c2);
                        c2.characterActive = true;
                    }
                    if (enemyToSpawn.GetComponent<CuteCopSpiderTank>())
                    {
                        // A spawned spider tank is set to mode 0.
                        enemyToSpawn.GetComponent<CuteCopSpiderTank>().spiderTankMode = 0;
                    }
                    baseEnemy = enemyToSpawn;
                }
            }
		}
	}
}
