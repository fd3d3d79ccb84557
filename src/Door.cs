using UnityEngine;
using System.Collections;

public class Door : MonoBehaviour {
	Transform playerTransform, transform;
	bool opening;
	// Use this for initialization
	void Start () {
		transform = GetComponent<Transform>();
	}
	
	void OnTriggerEnter(Collider other){
		if(other.tag == "Player" && !opening){
			float toPlayerDir = -1;//Determine which way the door should open
			
			if(Vector3.Angle(transform.up, other.transform.position - transform.position) > 90){
				toPlayerDir = 1;
			}
			
			FindObjectOfType<GameAudio>().OnDoorOpen();
			StartCoroutine(Open(toPlayerDir));//Open it
			opening = true;//Don't try to open again
		}
	}
	
	IEnumerator Open(float dir){
		for(int i = 0; i < 45; i ++){
			yield return new WaitForSeconds(0.02f);

			transform.Rotate(Vector3.forward * 2 * dir);
		}
		//Remove this script after opening
		Destroy(this);
	}
}
