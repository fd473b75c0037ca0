/*
 * Runs the UI flow as a small state machine over the menu, gameplay, game-over and credits panels.
 * Input comes from Space in Update and from X360InputManager.ButtonChanged, and each transition
 * removes the handler of the screen being left. A transition sets _inTransition and runs a
 * coroutine that fades the old panel out and the new one in. The coroutine then records the new
 * _currentGameState, clears the flag and adds the new screen's handler. ToBlack instead fades in a
 * cover panel and reloads the active scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class CanvasManager : Singleton<CanvasManager>
{
    #region Menu Panel: MainMenu
    [Header("[MENU]")]
    public GameObject MenuPanel;
    /// <summary>
    /// Sets the navigation order; each entry needs a HeartBeatEffect in its children, a MenuOption
    /// for the controller A button and a Button for SelectOption.
    /// </summary>
    public GameObject[] MenuOptions;
    private IEffect[] _menuOptionEffects;
    /// <summary>
    /// Kept within 0 to MenuOptions.Length - 1 and not reset on return from credits, so the last
    /// highlighted option stays selected.
    /// </summary>
    private int _currentMenuOption;
    #endregion
    #region Game Panel: GamePlay
    [Header("[GAME]")]
    public GameObject GamePlayPanel;
    #endregion
    #region Menu Panel: GameOver
    [Header("[GAME OVER]")]
    public GameObject GameOverPanel;
    #endregion
    #region Menu Panel: Black
    [Header("[BLACK PANEL]")]
    public GameObject BlackPanel;
    #endregion
    #region Menu Panel: Credits
    [Header("[CREDITS]")]
    public GameObject CreditsPanel;
    #endregion
    private GameState _currentGameState;
    /// <summary>
    /// True from the start of a transition until its fades finish; Update ignores Space while it is
    /// set.
    /// </summary>
    private bool _inTransition;

    void Awake()
    {
        _currentGameState = GameState.Menu;
    }

    // Use this for initialization
    public void Start()
    {
        InitilializeMenu();
    }

    public void Update()
    {
        // The checks are separate ifs, not else-ifs, but each transition only changes
        // _currentGameState after its fade, so one press fires at most one of them; presses
        // during a fade are ignored.
        if (Input.GetKeyDown(KeyCode.Space) && !_inTransition)
        {
            if (_currentGameState == GameState.Menu)
                MenuToPlay();

            if (_currentGameState == GameState.GamePlay)
                PlayToOver();

            if (_currentGameState == GameState.GameOver)
                ToBlack();

            if (_currentGameState == GameState.Credits)
                CreditsToMenu();
        }
    }

    #region Menu
    /// <summary>
    /// Runs at Start and at the end of each return from credits. MenuToPlay and MenuToCredits
    /// remove the handler again, so it is attached once at a time.
    /// </summary>
    private void InitilializeMenu()
    {
        SetMenuOptionScripts();
        HighlightOption(_currentMenuOption);
        X360InputManager.ButtonChanged += InMenu_ButtonChanged;
    }

    private void SetMenuOptionScripts()
    {
        int iMenuOptions = MenuOptions.Length;
        _menuOptionEffects = new IEffect[iMenuOptions];

        for (int i = 0; i < iMenuOptions; i++)
        {
            // HighlightOption calls into every slot, so each option must have a HeartBeatEffect.
            _menuOptionEffects[i] = MenuOptions[i].GetComponentInChildren<HeartBeatEffect>();
        }
    }

    public void NextOption()
    {
        // Stops at the ends rather than wrapping: with three options, index 2 stays at 2.
        if (_currentMenuOption < MenuOptions.Length - 1)
        {
            _currentMenuOption++;
            HighlightOption(_currentMenuOption);
        }
    }

    public void PreviousOption()
    {
        if (_currentMenuOption > 0)
        {
            _currentMenuOption--;
            HighlightOption(_currentMenuOption);
        }
    }

    public void SelectOption()
    {
        // Runs the Button's onClick listeners as a click would; the controller path in
        // InMenu_ButtonChanged uses the MenuOption value instead.
        MenuOptions[_currentMenuOption].GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>
    /// Starts the effect on the chosen option and stops it on all others, so one option pulses at a
    /// time.
    /// </summary>
    private void HighlightOption(int option)
    {
        for (int i = 0; i < MenuOptions.Length; i++)
        {
            if (option != i)
            {
                _menuOptionEffects[i].StopEffect();
            }
            else
            {
                _menuOptionEffects[i].StartEffect();
            }
        }
    }

    private void InMenu_ButtonChanged(object sender, X360InputEventArgs e)
    {
        if (e.button == X360KeyType.A)
        {
            // Start plays, Options opens the credits panel and Exit quits; any other value does
            // nothing.
            Option option = MenuOptions[_currentMenuOption].GetComponent<MenuOption>().Option;

            if (option.Equals(Option.Start))
                MenuToPlay();

            if (option.Equals(Option.Options))
                MenuToCredits();

            if (option.Equals(Option.Exit))
                Quit();
        }
    }

    #endregion
    #region Credits
    private void InCredits_ButtonChanged(object sender, X360InputEventArgs e)
    {
        if (e.button == X360KeyType.A)
        {
            CreditsToMenu();
        }
    }
    #endregion
    #region GamePlay
    private void InGamePlay_ButtonChanged(object sender, X360InputEventArgs e)
    {
        if (e.button == X360KeyType.Start)
        {
            PlayToOver();
        }
    }
    #endregion
    #region GameOver
    private void InGameOver_ButtonChanged(object sender, X360InputEventArgs e)
    {
        if (e.button == X360KeyType.A)
        {
            ToBlack();
        }
    }
    #endregion

    #region State Transitions
    #region Menu To Play

    public void MenuToPlay()
    {
        //set state
        X360InputManager.ButtonChanged -= InMenu_ButtonChanged;
        _inTransition = true;

        //do fade
        StartCoroutine(MenuToPlayFade());
    }

    private IEnumerator MenuToPlayFade()
    {
        // Each fade is awaited, so the next panel is shown only after the old one has faded out.
        yield return StartCoroutine(MenuPanel.GetComponent<IFade>().FadeOutCoroutine());
        GamePlayPanel.SetActive(true);
        yield return StartCoroutine(GamePlayPanel.GetComponent<IFade>().FadeInCoroutine());

        //set state
        _currentGameState = GameState.GamePlay;
        _inTransition = false;

        // The controller Start button can end the round only once this fade is done.
        X360InputManager.ButtonChanged += InGamePlay_ButtonChanged;
    }
    #endregion
    #region Play To Over
    /// <summary>
    /// Also called by GamePlayStateManager.EndMatch when the match timer runs out.
    /// </summary>
    public void PlayToOver()
    {
        //set state
        X360InputManager.ButtonChanged -= InGamePlay_ButtonChanged;
        _inTransition = true;
        //do fade
        StartCoroutine(PlayToOverFade());
    }

    private IEnumerator PlayToOverFade()
    {
        yield return StartCoroutine(GamePlayPanel.GetComponent<IFade>().FadeOutCoroutine());
        GameOverPanel.SetActive(true);
        yield return StartCoroutine(GameOverPanel.GetComponent<IFade>().FadeInCoroutine());

        //set state
        _currentGameState = GameState.GameOver;
        _inTransition = false;

        // The A handler is attached two seconds after the fade, so controller presses before then
        // are not seen; Space works as soon as the fade ends.
        yield return new WaitForSeconds(2);
        X360InputManager.ButtonChanged += InGameOver_ButtonChanged;
    }
    #endregion
    #region To Black
    public void ToBlack()
    {
        //set state
        X360InputManager.ButtonChanged -= InGameOver_ButtonChanged;
        _inTransition = true;
        // Stops the game-over delay, so its handler is not added to the reloaded scene's event.
        StopAllCoroutines();

        //do fade
        BlackPanel.SetActive(true);
        StartCoroutine(ToBlackFade());
    }

    private IEnumerator ToBlackFade()
    {
        yield return StartCoroutine(BlackPanel.GetComponent<IFade>().FadeInCoroutine());
        // Restarts the scene, which begins again in the menu state set in Awake.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    #endregion
    #region Menu To Credits
    public void MenuToCredits()
    {
        //set state
        X360InputManager.ButtonChanged -= InMenu_ButtonChanged;
        _inTransition = true;

        //do fade
        StartCoroutine(MenuToCreditsFade());
    }

    private IEnumerator MenuToCreditsFade()
    {
        yield return StartCoroutine(MenuPanel.GetComponent<IFade>().FadeOutCoroutine());
        CreditsPanel.SetActive(true);
        yield return StartCoroutine(CreditsPanel.GetComponent<IFade>().FadeInCoroutine());

        //set state
        _currentGameState = GameState.Credits;
        _inTransition = false;

        // Uses the same two-second wait before the controller can leave the credits.
        yield return new WaitForSeconds(2);
        X360InputManager.ButtonChanged += InCredits_ButtonChanged;
    }
    #endregion
    #region From Credits
    public void CreditsToMenu()
    {
        //set state
        X360InputManager.ButtonChanged -= InCredits_ButtonChanged;
        _inTransition = true;
        // Stops the credits delay, so its handler is not added once the menu is back.
        StopAllCoroutines();

        //do fade
        StartCoroutine(CreditsToMenuFade());
    }

    private IEnumerator CreditsToMenuFade()
    {
        yield return StartCoroutine(CreditsPanel.GetComponent<IFade>().FadeOutCoroutine());
        MenuPanel.SetActive(true);
        yield return StartCoroutine(MenuPanel.GetComponent<IFade>().FadeInCoroutine());

        //set state
        _currentGameState = GameState.Menu;
        _inTransition = false;

        // Reattaches the menu handler and highlights the remembered option.
        InitilializeMenu();
    }
    #endregion
    #region Misc
    public void Quit()
    {
        Application.Quit();
    }
    #endregion
    #endregion
}
