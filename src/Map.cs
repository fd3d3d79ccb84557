/*
 * Holds fog planes toggled by index. Awake shows the first four, so fogPlanes needs at least four
 * entries.
 */
using UnityEngine;

public class Map : MonoBehaviour {
	
	[SerializeField] Transform[] fogPlanes;
	
	public void SetPlaneState(int index, bool active)
	{
		fogPlanes[index].gameObject.SetActive(active);
	}
	
	void Awake(){
		for(int i = 0; i < 4; i ++){
			SetPlaneState(i, true);
		}
	}
}
