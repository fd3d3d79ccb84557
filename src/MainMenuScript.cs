/*
 * Runs the controller lobby by polling four XInput pads every frame. Pad 0's Start button opens
 * the ready screen, and then A and B set and clear each player's ready flag. When all four are
 * ready, a countdown runs; at zero it calls Level.StartGame and deactivates this object so Update
 * stops.
 */
using UnityEngine;
using XInputDotNetPure;
using UnityEngine.UI;

public class MainMenuScript : MonoBehaviour {

	PlayerIndex[] playerIndex;
	GamePadState[] state, prevState;
	bool playerIndexSet, gameStarted, allReady; 
	int playersConnected;
	bool[] readyPlayers = new bool[4];

	/// <summary>
	/// Countdown seconds. It is reset to 3.1 on every frame that any player is not ready.
	/// </summary>
	float readyTimer;

	public Text timerText, playerReadyList;
	public GameObject readyScreen, currentScreen;
	public Level StartScript;

	// Use this for initialization
	void Start () 
	{
		playerIndex = new PlayerIndex[4];
		state = new GamePadState[4];
		prevState = new GamePadState[4];
		for (int i = 0; i < 4; i++)
		{
			readyPlayers[i] = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Pad slots are rescanned every frame until all four pads report connected in the same
		// frame.
		if(!playerIndexSet)
		{
			playersConnected = 0;
			for(int i = 0; i < 4; i++)
			{
				PlayerIndex testPlayerIndex = (PlayerIndex)i;
				GamePadState testState = GamePad.GetState(testPlayerIndex);
				if(testState.IsConnected)
				{
					playerIndex[i] = testPlayerIndex;
					playersConnected++;
					
				}
			}
			if(playersConnected == 4)
			{
				playerIndexSet = true;
			}
		}

		for (int i = 0; i < 4; ++i)
		{
			prevState[i] = state[i];
			state[i] = GamePad.GetState(playerIndex[i]);
		}

		//Testing to enter lobby
		if (state[0].Buttons.Start == ButtonState.Pressed)
		{
			ChangeScreen(readyScreen);
			StartGamePressed();
		}

		if (gameStarted)
		{
			for (int i = 0; i < 4; ++i)
			{
				prevState[i] = state[i];
				state[i] = GamePad.GetState(playerIndex[i]);

				//Gets input from the players
				if (state[i].Buttons.A == ButtonState.Pressed)
				{
					readyPlayers[i] = true;
				}
				if (state[i].Buttons.B == ButtonState.Pressed)
				{
					readyPlayers[i] = false;
				}
			} 

			playerReadyList.text = string.Empty;
			// A player who is not ready resets the countdown, so all four must stay ready for
			// about 3.1 seconds. The counting branch runs only at i == 3, once no earlier player
			// was unready. The display is the ceiling of the timer: 2.9 shows 3, and 0.4 shows 1.
			bool ready = true;
			//Prints out who is and is not ready and countsdown to load the game
			for (int i = 0; i < 4; i++)
			{
				string text = string.Empty;
				if (!readyPlayers[i])
				{
					text += "Player " + (i + 1) + " Not Ready\n";
					readyTimer = 3.1f;
					ready = false;
					timerText.text = string.Empty;
				}
				else if (i == 3 && ready)
				{
					allReady = true;
					readyTimer -= Time.deltaTime;
					timerText.text = Mathf.CeilToInt(readyTimer).ToString();
				}

				if (text == string.Empty)
				{
					playerReadyList.text += "Player " + (i + 1) + " Ready\n";
				}
				else
				{
					playerReadyList.text += text;
				}
			}

			//Gets and uses the map generaotr
			if (readyTimer <= 0)
			{
				// Fires on the first frame the timer reaches zero. Deactivating this object stops
				// Update, so StartGame runs once.
				StartScript.StartGame();
				gameObject.SetActive(false);
			}
		}
	}

	public void QuitApplication()
	{
		Application.Quit();
	}

	public void ChangeScreen(GameObject tempScreen)
	{
		// Does nothing for the screen already shown. Otherwise it shows the new screen before
		// hiding the old one and remembers the new one as current.
		if (currentScreen != tempScreen)
		{
			tempScreen.SetActive(true);
			currentScreen.SetActive(false);
			currentScreen = tempScreen;
		}
	}

	public void ExitGame()
	{
		Application.Quit();
	}

	public void StartGamePressed()
	{
		// Pad 0's Start also calls this from Update, and from then on Update reads ready input.
		gameStarted = true;
	}
}
