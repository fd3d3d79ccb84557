/*
 * Runs one split-screen player object in one of two modes, chosen by its tag: a ghost that flies,
 * looks around and possesses traps, or a human that walks, uses a flashlight and recharges it.
 * Each frame Update reads the gamepad in slot playerNum and runs the ghost branch or the human
 * branch. canControl gates all of that input and is cleared by KillPlayer. KillPlayer retags the
 * human as Dead, hides it and spawns a ghost prefab with the same playerNum and camera viewport,
 * so one pad passes from the human to its ghost. Contacts with other Player or Dead objects update
 * the shared Map and pass the key from a dead human to a living one.
 */
using UnityEngine;
using XInputDotNetPure; // Required in C#


public class TestMultiplayer : MonoBehaviour {

	private const float timeToKick = 3f;

	[SerializeField]
	private Animator playerAnimator;

	/// <summary>
	/// playerIndexSet, playersConnected and playerIndex record the pad scan; playerIndex is indexed
	/// by playerNum.
	/// </summary>
	private bool playerIndexSet = false;
	private int playersConnected = 0;
	private PlayerIndex[] playerIndex;
	private GamePadState state;
	private GamePadState prevState;
	public int playerNum;
	private int vibratePlayer;

	public GameObject GhostPrefab;
	public GameObject leftShoulder;
	public GameObject deathAnimation;
	public GameObject EnterObjectMessage;
	public GameObject UseObjectMessage;

	public GameObject chargeMessage;

	//MAP UI PLANE SELECTION
	public Map playerMap;


	//GHOST COMPONENT VARIABLES
	private float lookSensitivity = 200;
	private float moveSpeed = 15;
	private bool canControl = true;

	//Ghost Trap Component variables
	private Collision colObj = null;
	/// <summary>
	/// Public because a human's flashlight clears it on the ghost it ejects from a trap.
	/// </summary>
	public bool inTrap = false;
	/// <summary>
	/// Set on possession so the same left-trigger hold does not also leave the trap; the trigger
	/// must drop to 0.3 or below before a new press counts.
	/// </summary>
	private bool triggerLetGo;
	private GameObject occupiedObject;


	//PLAYER COMPONENT VARIABLES
	
	public Light flashLight;

	//Flashlight battery
	private int batteryLife = 100;
	/// <summary>
	/// Shows batteryLife / 100 each frame, but only while this object is tagged Player.
	/// </summary>
	public UnityEngine.UI.Slider batterySlider; 

	/// <summary>
	/// elapsedTime paces battery drain; flickerTimer counts down between flicker toggles while the
	/// battery is low.
	/// </summary>
	private float elapsedTime = 0.0f;
	private float flickerTimer;

	//Jerking script
	private bool rightButtonShoulder;
	private float jerkTimer;
	private bool charging;

	//kick out
	private float kickTimer;

	/// <summary>
	/// Passed from a Dead human to a living one on contact.
	/// </summary>
	public bool hasKey;
	/// <summary>
	/// Camera pitch in degrees, kept in -45..45.
	/// </summary>
	private float yCamRot;

	void Start(){
		playerIndex = new PlayerIndex[4];

		lookSensitivity = 200;
		moveSpeed = 15;
		colObj = null;
		inTrap = false;


		if(flashLight!=null)
			flashLight.enabled = false;
		batteryLife = 100;
		
		elapsedTime = 0.0f;
		rightButtonShoulder = false;

		charging = false;

		// timeToKick is the idle value that the beam-off check in Update compares against.
		kickTimer = timeToKick;

		// Humans expect a child named "Base Human001Pelvis", and every collider under it is
		// switched off.
		if (tag != "Ghost") {
			foreach (Collider coll in gameObject.transform.FindChild("Base Human001Pelvis").GetComponentsInChildren<Collider>()) {
				coll.enabled = false;
			}
		}
		
	}

	/// <summary>
	/// Calls SetPlaneState on this player's own plane with false.
	/// </summary>
	public void SetMap(){
		playerMap.SetPlaneState(playerNum, false);
	}
	
	// Update is called once per frame
	void Update (){
		
		if (canControl == true) {
			// A connected pad i is stored in slot i; a slot whose pad is absent keeps the enum
			// default, PlayerIndex.One. The scan runs again every frame until playersConnected
			// reaches 4.
			if(!playerIndexSet) {
				playersConnected = 0;
				for ( int i = 0; i < 4; ++i ) {
					PlayerIndex testPlayerIndex = (PlayerIndex)i;
					GamePadState testState = GamePad.GetState(testPlayerIndex);
					if ( testState.IsConnected ) {
						playerIndex[i] = testPlayerIndex;
						++playersConnected;
					}
				}
				if(playersConnected == 4){
					playerIndexSet = true;
				}
			}
			
			prevState = state;
			// prevState keeps the previous frame's state.
			state = GamePad.GetState( playerIndex[playerNum]  );
			
			//for the ghost
			
			if(transform.tag == "Ghost"){

				RaycastHit hit;

				
				// The prompt shows while a 20-unit ray from the camera, tested against the
				// ghostTrap layer only, hits a trap.
				if (Physics.Raycast (gameObject.transform.FindChild("Camera").transform.position, gameObject.transform.FindChild("Camera").transform.forward, out hit, 20, 1 << LayerMask.NameToLayer ("ghostTrap"))) {
							EnterObjectMessage.SetActive (true);
				} else {
					EnterObjectMessage.SetActive(false);
				}
				
				// At lookSensitivity 200, a full stick turns the body 400 degrees per second.
				transform.Rotate(0, state.ThumbSticks.Right.X * (lookSensitivity * 2) * Time.deltaTime, 0);
				
				// Cancels camera roll each frame before the pitch is written.
				var deltaZ = gameObject.transform.FindChild("Camera").transform.eulerAngles.z;
				gameObject.transform.FindChild("Camera").transform.Rotate(0, 0, -deltaZ);
				// Pushing the stick up lowers the angle, so the view tilts up; at 60 fps a full
				// stick moves about 6.7 degrees per frame until it reaches ±45.
				yCamRot = Mathf.Clamp (yCamRot + -state.ThumbSticks.Right.Y * (lookSensitivity * 2) * Time.deltaTime, -45, 45);
				Vector3 cameraAngles = gameObject.transform.FindChild("Camera").localEulerAngles;
				cameraAngles.x = yCamRot;
				gameObject.transform.FindChild("Camera").localEulerAngles = cameraAngles;
				
				
				// modifies velocity component of object, will apply force until you tell it not to
				// first equation applies force forward using forward. Second one is to the right and left. Apply
				// sensitivity to each one to get the right amount of speed.
				rigidbody.velocity = (transform.forward * state.ThumbSticks.Left.Y * moveSpeed);
				// Velocity is replaced each frame, so releasing the stick stops the ghost at once;
				// a full diagonal gives about 21.2 units/s (15·√2).
				rigidbody.velocity += (transform.right * state.ThumbSticks.Left.X * moveSpeed);


				if (inTrap == false) {
					UseObjectMessage.SetActive (false);

					// Possession uses the same 20-unit ghostTrap ray as the prompt.
					if (state.Triggers.Left >= 0.8f){
					   
						Debug.DrawRay(gameObject.transform.FindChild("Camera").transform.position, gameObject.transform.FindChild("Camera").transform.forward);
						RaycastHit hitTrap;
						
						
						if (Physics.Raycast (gameObject.transform.FindChild("Camera").transform.position, gameObject.transform.FindChild("Camera").transform.forward, out hitTrap, 20, 1 << LayerMask.NameToLayer ("ghostTrap"))) {
				
							occupiedObject = hitTrap.transform.gameObject;

							// Only a free trap is taken. Culling mask 0 makes this camera render
							// nothing, and the ghost moves to the trap's x and z at its own
							// height.
							if (occupiedObject.GetComponent<Traps> ().GetOccupied () == false) {							
								occupiedObject.GetComponent<Traps> ().PossessTrap (this.gameObject.transform);
								inTrap = true;
								triggerLetGo = true;
								gameObject.transform.FindChild ("Camera").transform.camera.cullingMask = 0;
								transform.position = new Vector3(hitTrap.transform.position.x, transform.position.y, hitTrap.transform.position.z);
							}else{
								occupiedObject = null;
							}
				
						}
					}

				}else{

					UseObjectMessage.SetActive (true);

					// Until the trigger is let go, no leave or spring input is read.
					if(triggerLetGo){
						if (state.Triggers.Left <= 0.3f){
							triggerLetGo = false;
						}

					}else if(state.Triggers.Left >= 0.8f){

						// The rumble is cleared because a human's beam may have started it. The
						// mask 1 | ghostTrap brings back layer 0 and the trap layer.
						occupiedObject.GetComponent<Traps>().LeaveTrap();

						GamePad.SetVibration( playerIndex[playerNum],
						                     0,
						                     0 );	
					
						occupiedObject = null;
						inTrap = false;
						gameObject.transform.FindChild("Camera").transform.camera.cullingMask = 1 | 1 << LayerMask.NameToLayer ("ghostTrap");
					}else if (state.Triggers.Right >= 0.8f){
						// ActivateTrap clears the trap's occupied flag itself.
						occupiedObject.GetComponent<Traps>().ActivateTrap();
						
						GamePad.SetVibration( playerIndex[playerNum],
						                     0,
						                     0 );	
						
						occupiedObject = null;
						inTrap = false;
						gameObject.transform.FindChild("Camera").transform.camera.cullingMask = 1 | 1 << LayerMask.NameToLayer ("ghostTrap");
					}
			}
				
			}else{
				// Human branch: MapUp follows the left trigger held at 0.8 or more.
				playerAnimator.SetBool("MapUp", state.Triggers.Left >= 0.8f);
				GetComponent<Animator>().speed = 5;
				yCamRot = Mathf.Clamp (yCamRot + -state.ThumbSticks.Right.Y * (lookSensitivity * 2) * Time.deltaTime, -45, 45);
				Vector3 cameraAngles = gameObject.transform.FindChild("Camera").localEulerAngles;
				cameraAngles.x = yCamRot;
				gameObject.transform.FindChild("Camera").localEulerAngles = cameraAngles;
				
				transform.Rotate(0, state.ThumbSticks.Right.X * (lookSensitivity*2) * Time.deltaTime, 0);
				
				var deltaZ = gameObject.transform.FindChild("Camera").transform.eulerAngles.z;
				gameObject.transform.FindChild("Camera").transform.Rotate(0, 0, -deltaZ);    
				
				Vector3 angles = gameObject.transform.FindChild("Camera").localEulerAngles;
				angles.x = yCamRot;
				// The flashlight gets the negated camera angles, with pitch taken from yCamRot
				// after the roll has been cancelled.
				flashLight.transform.localEulerAngles = -angles;
				
			//BATTERY LIFE
			
				playerAnimator.SetFloat("MoveSpeed", state.ThumbSticks.Left.Y);
				playerAnimator.SetFloat("StrafeSpeed", state.ThumbSticks.Left.X);
			
				// The flashlight works while the right trigger is at 0.5 or more and the battery
				// is above 0.
				if (state.Triggers.Right >= 0.5 && batteryLife > 0)
				{
					if (batteryLife>0) {
					
						// Above 50 the light is fully on at intensity 2. Below 15 it toggles at
						// random 0.1–0.25 s intervals. At exactly 25 or 50 it loses 0.1 intensity
						// for each frame the value stays there. Between these values it keeps its
						// last state.
						if (batteryLife > 50) 
						{
							flashLight.enabled = true;
							
							flashLight.intensity = 2f;
						}
						else if (batteryLife<15) 
						{
							if(flickerTimer<=0.0f){
								flashLight.enabled = !flashLight.enabled;
								flickerTimer = Random.Range(0.1f,0.25f);
							}
							else
							{
								flickerTimer -= Time.deltaTime;
							}
						}
						else if (batteryLife == 25) 
						{
							flashLight.intensity -= 0.1f;
							
							flashLight.enabled = true;
						}
						else if (batteryLife == 50) 
						{

							flashLight.intensity -= 0.1f;
					
							flashLight.enabled = true;
						}
			
			
						// The frame that passes 0.1 s only decrements, so at 60 fps a point costs
						// 8 frames (≈0.13 s) and a full battery lasts about 13 s of held trigger.
						if (elapsedTime > 0.1)
						{
							batteryLife--;
							elapsedTime = 0.0f;
							Debug.Log (batteryLife);
						}
						else
						{
							elapsedTime += Time.deltaTime ;
						}
			
						RaycastHit hitPlayer;
						
						// Shining the light on an occupied trap rumbles the occupying ghost's pad
						// at full strength while kickTimer counts down from 3 s. At 0 the ghost is
						// ejected: it leaves the trap, gets its camera mask back and is moved 20
						// units back along its forward.
						if (Physics.Raycast (gameObject.transform.FindChild("Camera").transform.position, gameObject.transform.FindChild("Camera").transform.forward, out hitPlayer, 20, 1 << LayerMask.NameToLayer ("ghostTrap"))){
							
							if (hitPlayer.transform.GetComponent<Traps> ().GetOccupied () == true)
							{
								Transform ghost = hitPlayer.transform.GetComponent<Traps> ().GetOccupiedPlayer();
					
								// Stored so the rumble can be stopped after the beam moves off the
								// trap.
								vibratePlayer = ghost.transform.GetComponent<TestMultiplayer>().playerNum;
					
								if (kickTimer <= 0.0f)
								{
									hitPlayer.transform.GetComponent<Traps> ().LeaveTrap();
									ghost.GetComponent<TestMultiplayer>().inTrap = false;
									ghost.FindChild("Camera").transform.camera.cullingMask = 1 | 1 << LayerMask.NameToLayer ("ghostTrap");
									ghost.transform.position = ghost.transform.forward * -20 + ghost.transform.position;
									
									GamePad.SetVibration( playerIndex[vibratePlayer],
									                     0,
									                     0 );	
									
									kickTimer = timeToKick;
								}else
								{
									kickTimer -= Time.deltaTime;
									
									GamePad.SetVibration( playerIndex[vibratePlayer],
									                     1,
									                     1 );
								}
							}
						}else{

							// Because of the != timeToKick check, the reset and the rumble stop run
							// once, on the first frame the beam misses.
							if (kickTimer!= timeToKick){
								kickTimer = timeToKick;
								
								GamePad.SetVibration( playerIndex[vibratePlayer],
								                     0,
								                     0 );
							}
						}
			
					}
				
				}
				else if (state.Triggers.Right < 0.1 || batteryLife <= 0)
				{
					flashLight.enabled = false;

					chargeMessage.SetActive(batteryLife <= 50);

					// As when the beam misses: the rumble stops and the kick countdown starts over.
					if (kickTimer!= timeToKick){
						kickTimer = timeToKick;
						GamePad.SetVibration( playerIndex[vibratePlayer], 0, 0 );
					}

				}
			
				//charge up the battery
			
				if (state.Buttons.LeftShoulder == ButtonState.Pressed && !rightButtonShoulder)
				{
					if (state.Buttons.RightShoulder == ButtonState.Released)
					{
						//The current script should read if the Right Shoulder button is pressed or not

						rightButtonShoulder = true;
						if(batteryLife!= 100){
							batteryLife++;
							// Only left presses start Shaking and reset jerkTimer.
							gameObject.GetComponent<Animator>().SetBool("Shaking", true);
							charging = true;
							jerkTimer = 0;
						if(batteryLife > 50){
							chargeMessage.SetActive(false);
						}
						}else{
							chargeMessage.SetActive(false);
						}
					}	
			}
			
				if (state.Buttons.RightShoulder == ButtonState.Pressed && rightButtonShoulder)
				{
					if (state.Buttons.LeftShoulder == ButtonState.Released)
					{rightButtonShoulder = false;
						if(batteryLife!= 100){
							batteryLife++;

							if(batteryLife > 50){
								chargeMessage.SetActive(false);
							}
						}else{
							chargeMessage.SetActive(false);
						}
					}	
				}

				// Shaking ends after more than 1 s of both shoulders released since the last
				// counted left press.
				if (state.Buttons.LeftShoulder == ButtonState.Released)
				{
					if (state.Buttons.RightShoulder == ButtonState.Released && charging == true)
					{
						 if(jerkTimer > 1){
							gameObject.GetComponent<Animator>().SetBool("Shaking", false);
							jerkTimer = 0;
							charging = false;
						}else{
							jerkTimer += Time.deltaTime;
						}
					}
				}
			
			}
		}
		
		// Runs even when canControl is false, but the Dead tag stops it.
		if (tag == "Player") {
			batterySlider.value = batteryLife/100f;
		}
	}
	
	/// <summary>
	/// For a living human, touching a Player clears that player's plane on the map. Touching a Dead
	/// one also takes its key. A ghost ignores both.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		if (collision.transform.tag == "Player") {
			if (transform.tag == "Ghost") {
				//This will cause the ghost to not complete the kill and will not end the game
			}
			else if (transform.tag == "Player") {

				playerMap.SetPlaneState(collision.transform.GetComponent<TestMultiplayer> ().playerNum, false);
			}
		}else if (collision.transform.tag == "Dead"){
			if(transform.tag == "Ghost"){
			}else if(transform.tag == "Player"){
				playerMap.SetPlaneState(collision.transform.GetComponent<TestMultiplayer> ().playerNum, false);

				if(collision.transform.GetComponent<TestMultiplayer>().hasKey == true){
					collision.transform.GetComponent<TestMultiplayer>().hasKey = false;

					hasKey = true;

				}
				
			}
		}
	}

	/// <summary>
	/// A Trap trigger kills only Player-tagged objects. Touching a Player also plays the map sound.
	/// </summary>
	void OnTriggerEnter (Collider collide){
		if (collide.tag == "Trap"){
			if (transform.tag != "Ghost"){
				if(transform.tag == "Player" ){
					KillPlayer();			
				}
			}
		}else if (collide.tag == "Player"){

			if (transform.tag == "Ghost") {
				//This will cause the ghost to not complete the kill and will not end the game
			}
			else if (transform.tag == "Player") {
				playerMap.SetPlaneState(collide.gameObject.GetComponent<TestMultiplayer>().playerNum, false);



				FindObjectOfType<GameAudio>().OnMapIncreased();
			}

		}else if (collide.tag == "Dead"){
			if(transform.tag == "Ghost"){
			}else if(transform.tag == "Player"){
				playerMap.SetPlaneState(collide.gameObject.GetComponent<TestMultiplayer>().playerNum, false);
				if(collide.transform.GetComponent<TestMultiplayer>().hasKey == true){
					collide.transform.GetComponent<TestMultiplayer>().hasKey = false;

					hasKey = true;
					
				}


			}
		}
	}

	/// <summary>
	/// The Dead tag makes this body a key source for living humans and removes it from
	/// WinningScript's Player count. The ghost spawns 2 units behind and 1 up, and takes this
	/// playerNum and camera viewport, so the same pad and screen area carry over. Clearing
	/// canControl stops this object's input.
	/// </summary>
	public void KillPlayer(){
		GetComponent<Animator>().SetBool("Dead", true);
		gameObject.transform.FindChild ("Camera").camera.enabled = false;
		
		tag = "Dead";
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		
		foreach(Renderer ren in renderers)
			ren.enabled = false;
		flashLight.enabled = false;


		GameObject ghost = (GameObject) Instantiate(GhostPrefab, transform.position - transform.forward*2 + transform.up,transform.rotation);
		
		ghost.GetComponent<TestMultiplayer>().playerNum = playerNum;
		ghost.GetComponent<TestMultiplayer>().CameraPosition(gameObject.transform.FindChild ("Camera").camera.rect);


		Instantiate(deathAnimation, transform.position, transform.rotation);
		canControl = false;
	}

	/// <summary>
	/// Copies a viewport rect onto this object's child camera.
	/// </summary>
	public void CameraPosition(Rect tempRect){

		gameObject.transform.FindChild ("Camera").camera.rect = tempRect;
	}
	
	/// <summary>
	/// Clears colObj on any collision exit.
	/// </summary>
	void OnCollisionExit () {
		colObj = null ;
	}
	
	
}
