/*
 * Drops a random taunt down the screen for the player who just lost a point. ScoreManager sets
 * dropLineP1 or dropLineP2, and while a flag is set, Update calls the matching Drop method and
 * lowers that player's timer. A drop picks one line and moves the text at textSpeed pixels per
 * second from its reset spot toward a target below the screen. When the timer runs out, it puts
 * the text back, restores the timer and clears the flag and the pick. The two players follow the
 * same steps with separate state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SnarlyRemarks : MonoBehaviour {

    [Header("Snarly Remarks")]
    public Text P1RemarkText;
    public Text P2RemarkText;
    /// <summary>
    /// Positions are in screen pixels. On a 1080-tall screen P1 starts at y 1296 and heads to
    /// -1296, while P2 starts at 1728 and heads to -1620. At 300 pixels per second, P1's 2592
    /// pixels take about 8.6 seconds unless resetTime ends the drop first.
    /// </summary>
    private Vector3 resetPositionP1R, targetPositionP1R, resetPositionP2R, targetPositionP2R;
    private bool shuffledP1, shuffledP2;
    public float resetTime;
    private float countDownTimerP1, countDownTimerP2;
    /// <summary>
    /// Another point during a drop only sets the flag again, so the running drop carries on without
    /// restarting its timer or changing its line.
    /// </summary>
    public bool dropLineP1, dropLineP2;
    private string[] snarly = new string[] { "Shots fired", "Didn't sea that coming?", "Aaaand you're gone", "no problem.", "were you even trying?", "lolololololol",
        "Thanks!", "Doing great there!", "You almost had it...", "Shocked by that wave?", "Sleeping with the fishes", "Are you a mermaid?", "Let it go",
        "Maybe try candysmash?", "Smash?", "Water levels are the worst", "Rolling in the deep", "Ocean floor snore", "Under the sea",
        "Greetings from atlantis", "Call me poseidon", "Blub blub blub", "Forgot your jar of dirt?", "Free swimming lessons",
        "Use floaters next time", "Bay watch out", "Scuba duba doo", "Nice dive!", "Cthulu awakens", "Feeling salty?", "Souped you",
        "Row Row Row", "how a boat that?", "Water you doing?", "Titanic the sea-quel", "You sink so low...", "What were you sinking?",
        "You jelly, fish?"};
    private float textSpeed = 300;
    private float treshold = 0.1f;


    void Start()
    {
        resetPositionP1R = new Vector3(0, Screen.height * 1.2f, 0);
        targetPositionP1R = new Vector3(0, - Screen.height * 1.2f, 0);
        resetPositionP2R = new Vector3(Screen.width/2-29, Screen.height * 1.6f, 0);
        targetPositionP2R = new Vector3(Screen.width / 2-20, - Screen.height * 1.5f, 0);

        countDownTimerP1 = resetTime;
        countDownTimerP2 = resetTime;

        P1RemarkText.transform.position = resetPositionP1R;
        P2RemarkText.transform.position = resetPositionP2R;
    }

    void Update()
    {
        //Player 1
        if (dropLineP1)
        {
            DropLineP1();
            countDownTimerP1 -= Time.deltaTime;
        }
        //Player 2
        if (dropLineP2)
        {
            DropLineP2();
            countDownTimerP2 -= Time.deltaTime;
        }
    }

    //Player 1
    public void DropLineP1()
    {
        //Set the text
        if (!shuffledP1)
        {
            // Random.Range with ints excludes the upper bound, so any line can come up.
            P1RemarkText.text = snarly[Random.Range(0, snarly.Length)];
            shuffledP1 = true;
        }

        //Show the text
        Vector3 direction = targetPositionP1R - P1RemarkText.transform.position;
        if (direction.magnitude > treshold)
        {
            direction.Normalize();
            P1RemarkText.transform.position += direction * textSpeed * Time.deltaTime;
        }

        //Move the text away and set it to restart.
        if(countDownTimerP1 <= 0)
        {
            dropLineP1 = false;
            P1RemarkText.transform.position = resetPositionP1R;
            countDownTimerP1 = resetTime;
            shuffledP1 = false;
        }
    }
    //Player 2
    public void DropLineP2()
    {
        //Set the text
        if (!shuffledP2)
        {
            P2RemarkText.text = snarly[Random.Range(0, snarly.Length)];
            shuffledP2 = true;
        }

        //Show the text
        Vector3 direction = targetPositionP2R - P2RemarkText.transform.position;
        if (direction.magnitude > treshold)
        {
            direction.Normalize();
            P2RemarkText.transform.position += direction * textSpeed * Time.deltaTime;
        }

        //Move the text away and set it to restart.
        if (countDownTimerP2 <= 0)
        {
            dropLineP2 = false;
            P2RemarkText.transform.position = resetPositionP2R;
            countDownTimerP2 = resetTime;
            shuffledP2 = false;
        }
    }
}
