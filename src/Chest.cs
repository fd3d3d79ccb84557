/*
 * A Player touching the trigger spawns the end door and gets the hasKey flag that EndDoor checks,
 * and the chest is then removed.
 */
using UnityEngine;

public class Chest : MonoBehaviour {
	void OnTriggerEnter(Collider other){
		if(other.tag == "Player"){
			//Spawn the end door
			Debug.Log("Player got chest, Spawning End Door...");
			FindObjectOfType<Level>().SpawnEndDoor();
			other.GetComponent<TestMultiplayer>().hasKey = true;
			Destroy(gameObject);
		}
	}
	
}
