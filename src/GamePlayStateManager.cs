/*
 * Runs one match: a countdown, a timed round, then the switch to the game-over screen. Start turns
 * off the listed components and raises onGamePrep and onGameStop. Update then lowers countDown,
 * and from 3 down StartKewlCountdown flies the 3, 2, 1 and GO texts to the screen center, each
 * with a sound and a screen shake. At -1 it turns the components back on, raises onGameStart and
 * sets start, which lets MatchCounter run matchCounter down. At zero EndMatch buzzes, turns the
 * components off and calls CanvasManager.PlayToOver. The score texts copy ScoreManager's scores
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePlayStateManager : MonoBehaviour
{
    [SerializeField]
    private Behaviour[] componentsToToggle; //component array for the components to toggle on and off throughout states

    /// <summary>
    /// Initialised with empty delegates so they can be raised without null checks; being static,
    /// listeners subscribe without a reference to an instance.
    /// </summary>
    public static event System.EventHandler onGamePrep = delegate {  };
    public static event System.EventHandler onGameStart = delegate { };
    public static event System.EventHandler onGameStop = delegate { };

    [Header("Countdown")]
    public Text three, two, one, go;
    /// <summary>
    /// Countdown in seconds: from 4 to 3 nothing shows, then 3, 2, 1 and GO get one second each,
    /// and play starts at -1.
    /// </summary>
    private float countDown = 4f;
    private float textSpeed = 2000f;
    private float treshold = 0.1f;
    private Vector3 resetPositionThree, resetPositionTwo, resetPositionOne, resetPositionGo;
    [SerializeField]
    public Vector3 targetPosition;
    private bool start;

    [Header("Match Counter")]
    public Text matchCountText;
    public float matchCounter;
    private ScoreManager theSM;

    public Text playerOneScoreText, playerTwoScoreText;

    public HeartBeatEffect matchCounterHeartbeat;

    public GameSound soundOne; //play single
    public GameSound soundTwo; //play single
    public GameSound soundThree; //play single
    public GameSound soundGo; //play loop
    /// <summary>
    /// Only ever lowered, so each countdown sound plays once as countDown passes its step.
    /// </summary>
    protected int soundState; // 0 = null, 1 = one, 2 = two, 3 = three, 4 = go
    public GameSound soundAlarm;
    public GameSound soundEndBuzz;
    protected int alarmState;

    void Start()
    {
        DisableComponents();
        onGamePrep(this, null);

        //Setting / Resetting positions when the game start.
        targetPosition = new Vector3(Screen.width/2, Screen.height/2 , 0);
        resetPositionThree = new Vector3(Screen.width*1.5f, Screen.height*1.5f, 0);
        resetPositionTwo = new Vector3(Screen.width/2, Screen.height*2, 0);
        resetPositionOne = new Vector3(Screen.width - Screen.width*1.5f , Screen.height*1.5f, 0);
        resetPositionGo = new Vector3(Screen.width / 2, Screen.height *2, 0);

        //Getting the ScoreManager
        GameObject scoreManager = GameObject.Find("ScoreManager");
        theSM = scoreManager.GetComponent<ScoreManager>();

        matchCountText.text = matchCounter.ToString("0");

        soundState = 4;
        // The alarm beeps as the timer passes each whole second below 10: at 9.x, 8.x and so on
        // down to 0.
        alarmState = 10 ;
    }

    void Update ()
    {
        //Start the countdown!
        if (countDown >= -2)
        {
            countDown -= Time.deltaTime;
            if (countDown <= 3)
            {
                StartKewlCountdown();
            }
        }

        MatchCounter();

        playerOneScoreText.text = theSM.playerOneScore.ToString();
        playerTwoScoreText.text = theSM.playerTwoScore.ToString();
    }

    void DisableComponents()
    {
        for (int i = 0; i < componentsToToggle.Length; i++)
        {
            componentsToToggle[i].enabled = false;
        }
        onGameStop(this, null);
    }

    void EnableComponents()
    {
        for (int i = 0; i < componentsToToggle.Length; i++)
        {
            componentsToToggle[i].enabled = true;
        }
        onGameStart(this, null);
    }

    private void StartKewlCountdown()
    {
        if (countDown <= 3)
        {
            if (soundState > 3)
            {
                soundThree.Play();
                soundState = 3;
            }
            Vector3 direction = targetPosition - three.transform.position;
            if (direction.magnitude > treshold)
            {
                direction.Normalize();
                three.transform.position += direction * textSpeed * Time.deltaTime;
                // Texts come from above, so once one is within 10 pixels above the center it snaps
                // there and shakes the screen. The direction is then zero, so the shake does not
                // repeat.
                if (three.transform.position.y < targetPosition.y + 10)
                {
                    three.transform.position = targetPosition;
                    ScreenShake.ShakeAll(0.2f);
                }
            }
        }
        if (countDown <= 2)
        {
            if (soundState > 2)
            {
                soundTwo.Play();
                soundState = 2;
            }
            // From this step on, the previous text is parked back at its off-screen start every
            // frame.
            three.transform.position = resetPositionThree;
            Vector3 direction = targetPosition - two.transform.position;
            if (direction.magnitude > treshold)
            {
                direction.Normalize();
                two.transform.position += direction * textSpeed * Time.deltaTime;
                if (two.transform.position.y < targetPosition.y + 10)
                {
                    two.transform.position = targetPosition;
                    ScreenShake.ShakeAll(0.2f);
                }
            }
        }
        if (countDown <= 1)
        {
            if (soundState > 1)
            {
                soundOne.Play();
                soundState = 1;
            }
            two.transform.position = resetPositionTwo;
            Vector3 direction = targetPosition - one.transform.position;
            if (direction.magnitude > treshold)
            {
                direction.Normalize();
                one.transform.position += direction * textSpeed * Time.deltaTime;
                if (one.transform.position.y < targetPosition.y + 10)
                {
                    one.transform.position = targetPosition;
                    ScreenShake.ShakeAll(0.2f);
                }
            }
        }
        if (countDown <= 0)
        {
            if (soundState > 0)
            {
                soundGo.Play();
                soundState = 0;
            }
            one.transform.position = resetPositionOne;
            Vector3 direction = targetPosition - go.transform.position;
            if (direction.magnitude > treshold)
            {
                direction.Normalize();
                go.transform.position += direction * textSpeed * Time.deltaTime;
                if (go.transform.position.y < targetPosition.y + 10)
                {
                    go.transform.position = targetPosition;
                    ScreenShake.ShakeAll(0.2f);
                }
            }
        }
        // Runs every frame from -1 to -2; EnableComponents and onGameStart fire on the first.
        if(countDown <= -1)
        {
            go.transform.position = resetPositionGo;
            if (!start)
            {
                EnableComponents();
            }
            start = true;
        }
    }

    //Matchcounter
    protected void MatchCounter()
    {
        // Ticks only while start is set, from the end of the countdown until EndMatch.
        if (start)
        {
            matchCounter -= Time.deltaTime;
            if (matchCounter > 10)
            {
                // The "0" format rounds, so 12.6 shows as 13 and 10.4 as 10.
                matchCountText.text = matchCounter.ToString("0");
            }
            // Starts the heartbeat once, just before the display switches to tenths at 10 seconds;
            // Continious then keeps it beating.
            if (matchCounter < 10.5f && matchCounterHeartbeat != null && !matchCounterHeartbeat.Continious)
            {
                matchCounterHeartbeat.StartEffect();
                matchCounterHeartbeat.Continious = true;
            }
            if (matchCounter < 10) //Speed up!
            {
                matchCountText.text = matchCounter.ToString("f1");
                // alarmState starts at 10, so the first frame below 10 beeps and lowers it to 9.
                // The next beep waits for a value below 9, and the last comes below 1.
                if (matchCounter < alarmState && matchCounter > 0)
                {
                    alarmState--;
                    soundAlarm.Play();
                }
            }
            if (matchCounter <= 0)
            {
                EndMatch();
                // Set after EndMatch so the final display reads 0 rather than a value at or just
                // below zero.
                matchCountText.text = "0";
            }
        }
    }

    private void EndMatch()
    {
        // start is cleared on the first call, so the buzzer, the disable and the screen switch
        // happen once.
        if (start)
        {
            soundEndBuzz.Play();
            start = false;
            DisableComponents();
            Singleton<CanvasManager>.Instance.PlayToOver();
        }
    }
}
