/*
 * Lets players out. A Player with hasKey is destroyed and unlocks the door, and after that any
 * Player who enters is destroyed too, with or without the key.
 */
using UnityEngine;

public class EndDoor : MonoBehaviour {
	bool locked = true;
	
	void OnTriggerEnter(Collider other){
		if(other.tag == "Player"){
			if(other.transform.GetComponent<TestMultiplayer>().hasKey){
				Debug.Log("Player escaped...");
				locked = false;
				Destroy(other.gameObject);//Remove the player
			}
			else if(!locked){
				Destroy(other.gameObject);
			}
		}
	}
}
