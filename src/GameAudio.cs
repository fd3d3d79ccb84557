/*
 * Plays one assigned AudioSource per game event, and Door calls OnDoorOpen through
 * FindObjectOfType when it starts opening. Each method needs its source set in the inspector.
 */
using UnityEngine;

public class GameAudio : MonoBehaviour
{
	[SerializeField] AudioSource doorOpen;
	[SerializeField] AudioSource mapIncreased;
	[SerializeField] AudioSource playerCompacted;
	[SerializeField] AudioSource bladeSwing;
	[SerializeField] AudioSource crusher;
	[SerializeField] AudioSource chandelierFall;
	
	public void OnDoorOpen(){
		doorOpen.Play();
	}
	
	public void OnMapIncreased(){
		mapIncreased.Play();
	}
	
	public void OnPlayerCompacted(){
		playerCompacted.Play();
	}
	
	public void OnBladeSwing(){
		bladeSwing.Play();
	}
	
	public void OnCrusherCrushed(){
		crusher.Play();
	}
	
	public void OnChandelierFell(){
		chandelierFall.Play();
	}
}
