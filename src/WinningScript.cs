/*
 * Ends the round once no object is tagged Player: it shows the game-over canvas, then the Start
 * button on pad slot 0 reloads scene 0. Killed humans are retagged Dead, so only living humans
 * count.
 */
using UnityEngine;
using XInputDotNetPure; 

public class WinningScript : MonoBehaviour
{
    public Canvas gameOverScreen;
    private bool endGame;
    private PlayerIndex[] playerIndex;
    private GamePadState state;
    private GamePadState prevState;

    private bool playerIndexSet;
    private int playersConnected;

    // Use this for initialization
    void Start()
    {
        playerIndex = new PlayerIndex[4];
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // Checked every fixed step; once endGame is set, the canvas stays up.
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");

        if (players.Length <= 0)
        {
            endGame = true;
            gameOverScreen.gameObject.SetActive(true);
        }

        if(endGame){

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
        // Slot 0 holds PlayerIndex.One whether the scan filled it or not, so only the first pad
        // can restart.
        state = GamePad.GetState( playerIndex[0]);

        if (state.Buttons.Start == ButtonState.Pressed)
        {
        Application.LoadLevel(0);
        endGame = false;
        }

        }
    }
}
