/*
 * Fills the game-over screen from the ScoreManager found by name at Start. It shows the leading
 * player's title, points, background color and image, or a draw message that also hides winnerCam.
 * DeclareWinner runs every frame, so the texts follow score changes while this object is active.
 * Start hides both player images and picks one throw-out word.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOver : MonoBehaviour {

    public bool gameIsOver;

    private ScoreManager theSM;

    public Text winnerText;
    public Text noWinnerText;
    public Text pointsText;
    public Text throwOutText;
    private string noWinnerString;
    private string winnerString;
    private int playerOneScore;
    private int playerTwoScore;
    public GameObject winnerCam;

    public Image bgImage;
    public GameObject playerOneImage;
    public GameObject playerTwoImage;


    private string[] throwOut = new string[10] { "KING", "BEAST", "YAY!", "FABB", "SNAP", "BOOM", "xDxD", "LOLZ", "W00T", "1337" };

    void Start ()
    {
        GameObject SMGameobject = GameObject.Find("ScoreManager");
        theSM = SMGameobject.GetComponent<ScoreManager>();

        bgImage = bgImage.GetComponent<Image>();
        playerOneImage.SetActive(false);
        playerTwoImage.SetActive(false);
        // The int overload of Random.Range excludes its upper bound, so any of the ten words can
        // be picked.
        throwOutText.text = throwOut[Random.Range(0, throwOut.Length)];
    }
	
	void Update ()
    {     
        DeclareWinner();
    }

    //Check score and name winner
    public void DeclareWinner()
    {
        if(theSM.playerOneScore > theSM.playerTwoScore)
        {
            // Singular at exactly one point: a score of 1 reads "1 PT", and a score of 3 reads "3
            // PTS".
            if(theSM.playerOneScore == 1)
            {
                winnerString = string.Empty + theSM.playerOneScore + " PT";
            }
            else
            {
                winnerString = string.Empty + theSM.playerOneScore + " PTS";
            }
            PlayerOneWins(winnerString);
      
        }
        else if(theSM.playerTwoScore > theSM.playerOneScore)
        {
            if (theSM.playerTwoScore == 1)
            {
                winnerString = string.Empty + theSM.playerTwoScore + " PT";
            }
            else
            {
                winnerString = string.Empty + theSM.playerTwoScore + " PTS";
            }
            PlayerTwoWins(winnerString);
        }
        else
        {
            // Covers every tie, 0 to 0 included; player one's score is shown because both are
            // equal.
            noWinnerString = "You both have " + theSM.playerOneScore + " points...";
            NobodyWins(noWinnerString);
        }
    }

    //Set the winning text
    private void PlayerOneWins(string _winnerString)
    {
        winnerText.text = "Player 1 wins";
        pointsText.text = _winnerString;
        bgImage.color = new Color32(184, 186, 38, 255); //Yellow
        playerOneImage.SetActive(true);
    }

    private void PlayerTwoWins(string _winnerString)
    {
        winnerText.text = "Player 2 wins";
        pointsText.text = _winnerString;
        bgImage.color = new Color32(255, 81, 81, 255); //Red
        playerTwoImage.SetActive(true);
    }

    private void NobodyWins(string _noWinnerString)
    {
        winnerText.text = "Double Fail!";
        noWinnerText.text = noWinnerString;
        winnerCam.SetActive(false);
    }
}
