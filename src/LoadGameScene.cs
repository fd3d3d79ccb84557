using UnityEngine;

public class LoadGameScene : MonoBehaviour 
{

	void Awake () 
	{
		Application.LoadLevel(1);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
