/*
 * Polls two Xbox-style gamepads every frame through Unity's named input axes, copies their state
 * into two X360ControllerData objects exposed as P1Input and P2Input, and raises the static
 * ButtonChanged event whenever a button or trigger changes between pressed and released. Update
 * handles P1 then P2 through UpdateX360Controller, which sets the shared name prefix, reads the
 * buttons, hands trigger values to the trigger checks and then calls CheckMenuSelect, which reads
 * that prefix. Per-pad latch flags turn trigger values and left-stick pushes into one event or one
 * menu step per press. CheckGamePadCount runs only when something calls it.
 */
using System;
using UnityEngine;

public class X360InputManager : Singleton<X360InputManager> {
    /// <summary>
    /// Starts with an empty handler, so it can be raised without a null check even when nothing has
    /// subscribed. Each press or release of A, B, X, Y, L1, R1, Start, L2 or R2 on either pad
    /// raises it once, carrying the pad, the key and the down flag.
    /// </summary>
    public static event EventHandler<X360InputEventArgs> ButtonChanged = delegate { };

    /// <summary>
    /// Returns the same data object that Update rewrites for P1 every frame, so callers who hold it
    /// see live values. It is only filled in once Awake has run.
    /// </summary>
    public X360ControllerData P1Input
    {
        get { return _controllers[(int)Gamepad.P1]; }
        protected set { }
    }

    public X360ControllerData P2Input
    {
        get { return _controllers[(int)Gamepad.P2]; }
        protected set { }
    }

    /// <summary>
    /// Compared against the absolute value of each stick axis, and a stick whose two axes both stay
    /// at or below it reads as Vector2.zero. The trigger checks do not use it.
    /// </summary>
    [Tooltip("Deadzone amount in both negative and postive fields")]
    public float DeadzoneBuffer;

    /// <summary>
    /// Stays 0 until CheckGamePadCount is called, because Update never refreshes it.
    /// </summary>
    public int _gamepadsCount { get; protected set; }
    string[] _gamepads;
    X360ControllerData[] _controllers;
    /// <summary>
    /// These prefixes are joined with suffixes such as "_A" or "_LeftVertical" to build axis names
    /// like "X360P1_A", which must be defined in Unity's input settings.
    /// </summary>
    const string P1Name = "X360P1",
                 P2Name = "X360P2";
    /// <summary>
    /// Set by UpdateX360Controller before each pad's reads and then read by CheckMenuSelect, so it
    /// names whichever pad is being processed.
    /// </summary>
    string _currentGamePadString;
    /// <summary>
    /// These stay true while that pad's left stick is outside the deadzone, so a held stick moves
    /// the menu only once.
    /// </summary>
    bool _verticalAxisP1Down = false;
    bool _verticalAxisP2Down = false;

    /// <summary>
    /// Per-pad trigger latches that let the trigger checks raise one event each time the value
    /// crosses zero, rather than one event per frame.
    /// </summary>
    bool _P1L2isDown = false;
    bool _P1R2isDown = false;

    bool _P2L2isDown = false;
    bool _P2R2isDown = false;

    private void Awake()
    {
        // Index 0 belongs to P1 and index 1 to P2, matching the Gamepad enum values used for
        // indexing throughout the class.
        _controllers = new X360ControllerData[2];

        _controllers[(int)Gamepad.P1] = new X360ControllerData();
        _controllers[(int)Gamepad.P2] = new X360ControllerData();

    }

    void Update()
    {
        // P1 is processed completely before P2, so within a frame P1's events and menu moves come
        // first.
        UpdateX360Controller(Gamepad.P1);
        UpdateX360Controller(Gamepad.P2);
    }

    public void CheckGamePadCount()
    {
        // The count is rebuilt on every call and skips zero-length names, so the names ["A", "",
        // "B"] give a count of 2.
        _gamepadsCount = 0;
        _gamepads = Input.GetJoystickNames();
        for (int i = 0; i < _gamepads.Length; i++)
        {
            if (_gamepads[i].Length > 0)
            {
                _gamepadsCount++;
            }
        }
    }

    /// <summary>
    /// Reads one pad in a fixed order: button edges, then triggers, then the left stick through
    /// CheckMenuSelect, then the right stick, writing each result into that pad's data object.
    /// </summary>
    void UpdateX360Controller(Gamepad gamepad)
    {
        if (gamepad == Gamepad.P1)
            _currentGamePadString = P1Name;
        else
            _currentGamePadString = P2Name;

        // GetButtonDown and GetButtonUp report only the frame on which a button changes, so each
        // event below fires once per press or release rather than every frame while the button is
        // held.
        if (Input.GetButtonDown(_currentGamePadString + "_A"))
        {

            // The flag stays true between the down frame and the up frame, so readers of P1Input
            // or P2Input see the held state while event listeners see only the changes.
            _controllers[(int)gamepad].ButtonA = true;

            ButtonChanged(this, new X360InputEventArgs() { ControllerId = gamepad, button = X360KeyType.A, down = true });
        }
        else if (Input.GetButtonUp(_currentGamePadString + "_A"))
        {

            _controllers[(int)gamepad].ButtonA = false;


            ButtonChanged(this, new X360InputEventArgs() { ControllerId = gamepad, button = X360KeyType.A, down = false });
        }

        if (Input.GetButtonDown(_currentGamePadString + "_B"))
        {

            _controllers[(int)gamepad].ButtonB = true;


            ButtonChanged(this, new X360InputEventArgs() { ControllerId = gamepad, button = X360KeyType.B, down = true });
        }
        else if (Input.GetButtonUp(_currentGamePadString + "_B"))
        {

            _controllers[(int)gamepad].ButtonB = false;


            ButtonChanged(this, new X360InputEventArgs() { ControllerId = gamepad, button = X360KeyType.B, down = false });
        }
        if (Input.GetButtonDown(_currentGamePadString + "_X"))
        {

            _controllers[(int)gamepad].ButtonX = true;


            ButtonChanged(this, new X360InputEventArgs() { ControllerId = gamepad, button = X360KeyType.X, down = true });
        }
        else if (Input.GetButtonUp(_currentGamePadString + "_X"))
        {

            _controllers[(int)gamepad].ButtonX = false;


            ButtonChanged(this, new X360InputEventArgs() { ControllerId = gamepad, button = X360KeyType.X, down = false });
        }
        if (Input.GetButtonDown(_currentGamePadString + "_Y"))
        {

            _controllers[(int)gamepad].ButtonY = true;


            ButtonChanged(this, new X360InputEventArgs() { ControllerId = gamepad, button = X360KeyType.Y, down = true });
        }
        else if (Input.GetButtonUp(_currentGamePadString + "_Y"))
        {

            _controllers[(int)gamepad].ButtonY = false;


            ButtonChanged(this, new X360InputEventArgs() { ControllerId = gamepad, button = X360KeyType.Y, down = false });
        }
        if (Input.GetButtonDown(_currentGamePadString + "_L1"))
        {

            _controllers[(int)gamepad].ButtonL1 = true;



            ButtonChanged(this, new X360InputEventArgs() { ControllerId = gamepad, button = X360KeyType.L1, down = true });
        }
        else if (Input.GetButtonUp(_currentGamePadString + "_L1"))
        {

            _controllers[(int)gamepad].ButtonL1 = false;




            ButtonChanged(this, new X360InputEventArgs() { ControllerId = gamepad, button = X360KeyType.L1, down = false });
        }
        if (Input.GetButtonDown(_currentGamePadString + "_R1"))
        {

            _controllers[(int)gamepad].ButtonR1 = true;



            ButtonChanged(this, new X360InputEventArgs() { ControllerId = gamepad, button = X360KeyType.R1, down = true });
        }
        else if (Input.GetButtonUp(_currentGamePadString + "_R1"))
        {

            _controllers[(int)gamepad].ButtonR1 = false;


            ButtonChanged(this, new X360InputEventArgs() { ControllerId = gamepad, button = X360KeyType.R1, down = false });
        }
        if (Input.GetButtonDown(_currentGamePadString + "_Start"))
        {


            _controllers[(int)gamepad].ButtonStart = true;


            ButtonChanged(this, new X360InputEventArgs() { ControllerId = gamepad, button = X360KeyType.Start, down = true });
        }
        else if (Input.GetButtonUp(_currentGamePadString + "_Start"))
        {

            _controllers[(int)gamepad].ButtonStart = false;


            ButtonChanged(this, new X360InputEventArgs() { ControllerId = gamepad, button = X360KeyType.Start, down = false });
        }

        // The raw trigger value is stored every frame, and the check that follows turns it into
        // ButtonL2 and its press and release events.
        float tempL2 = Input.GetAxis(_currentGamePadString + "_L2");
        _controllers[(int)gamepad].L2 = tempL2;
        CheckLeftTriggerDownState(gamepad, tempL2);


        float tempR2 = Input.GetAxis(_currentGamePadString + "_R2");
        _controllers[(int)gamepad].R2 = tempR2;
        CheckRightTriggerDownState(gamepad, tempR2);


        // Handles the left stick of either pad, so both can move the menu.
        CheckMenuSelect(gamepad);

        // If either axis passes the deadzone, both raw values are kept without rescaling. With a
        // DeadzoneBuffer of 0.2, (0.1, 0.5) is stored as it is, while (0.1, 0.15) becomes zero.
        if (Mathf.Abs(Input.GetAxis(_currentGamePadString + "_RightHorizontal")) > DeadzoneBuffer ||
            Mathf.Abs(Input.GetAxis(_currentGamePadString + "_RightVertical")) > DeadzoneBuffer)
        {

            float _horz = Input.GetAxis(_currentGamePadString + "_RightHorizontal");
            float _vert = Input.GetAxis(_currentGamePadString + "_RightVertical");

            Vector2 temp = new Vector2(_horz, _vert);
            _controllers[(int)gamepad].RightThumb = temp;
        }
        else
        {
            _controllers[(int)gamepad].RightThumb = Vector2.zero;
        }
    }

    /// <summary>
    /// Relies on _currentGamePadString having been set for the same pad, so it only gives correct
    /// results when called from UpdateX360Controller.
    /// </summary>
    void CheckMenuSelect(Gamepad gamepad)
    {
        if (gamepad == Gamepad.P1)
        {
            if (Mathf.Abs(Input.GetAxis(_currentGamePadString + "_LeftHorizontal")) > DeadzoneBuffer ||
                Mathf.Abs(Input.GetAxis(_currentGamePadString + "_LeftVertical")) > DeadzoneBuffer)
            {


                float _horz = Input.GetAxis(_currentGamePadString + "_LeftHorizontal");
                float _vert = Input.GetAxis(_currentGamePadString + "_LeftVertical");

                Vector2 temp = new Vector2(_horz, _vert);

                // Only the first frame outside the deadzone can move the menu. With a
                // DeadzoneBuffer of 0.2, y = -0.9 calls PreviousOption once, and holding the stick
                // does nothing more. A purely sideways push also sets the latch without a move, so
                // the stick has to return inside the deadzone before a vertical push counts.
                if (!_verticalAxisP1Down) {
                    if (temp.y < -DeadzoneBuffer)
                    {
                        CanvasManager.Instance.PreviousOption();
                    }
                    else if (temp.y > DeadzoneBuffer)
                    {
                        CanvasManager.Instance.NextOption();
                    }
                    _verticalAxisP1Down = true;
                }
          



                _controllers[(int)gamepad].LeftThumb = temp;
            }
            else
            {
                _controllers[(int)gamepad].LeftThumb = Vector2.zero;
                // Clearing the latch here is what allows the next push to move the menu again.
                _verticalAxisP1Down = false;
            }
        }
        // Uses the same logic as P1 with its own latch, and both pads drive the same
        // CanvasManager.
        if (gamepad == Gamepad.P2)
        {
            if (Mathf.Abs(Input.GetAxis(_currentGamePadString + "_LeftHorizontal")) > DeadzoneBuffer ||
                Mathf.Abs(Input.GetAxis(_currentGamePadString + "_LeftVertical")) > DeadzoneBuffer)
            {


                float _horz = Input.GetAxis(_currentGamePadString + "_LeftHorizontal");
                float _vert = Input.GetAxis(_currentGamePadString + "_LeftVertical");

                Vector2 temp = new Vector2(_horz, _vert);

                if (!_verticalAxisP2Down) {
                    if (temp.y < -DeadzoneBuffer)
                    {
                        CanvasManager.Instance.PreviousOption();
                    }
                    else if (temp.y > DeadzoneBuffer)
                    {
                        CanvasManager.Instance.NextOption();
                    }
                    _verticalAxisP2Down = true;
                }




                _controllers[(int)gamepad].LeftThumb = temp;
            }
            else
            {
                _controllers[(int)gamepad].LeftThumb = Vector2.zero;
                _verticalAxisP2Down = false;
            }
        }
 
    }

    /// <summary>
    /// Treats any value above 0 as pressed. Because of the latch, a trigger reading 0, 0.3, 0.8, 0
    /// raises down at 0.3, nothing at 0.8 and up at 0.
    /// </summary>
    void CheckLeftTriggerDownState(Gamepad pad, float padValue)
    {
        if (pad == Gamepad.P1)
        {
            if (padValue > 0)
            {


                if (!_P1L2isDown)
                {
                    _P1L2isDown = true;
                    _controllers[(int)pad].ButtonL2 = true;
                    ButtonChanged(this, new X360InputEventArgs() { ControllerId = pad, button = X360KeyType.L2, down = true });
                }
            }
            else if (padValue <= 0 && _P1L2isDown)
            {
                // A release fires only if a press was latched, so a trigger resting at or below 0
                // raises no events.
                _P1L2isDown = false;
                _controllers[(int)pad].ButtonL2 = false;
                ButtonChanged(this, new X360InputEventArgs() { ControllerId = pad, button = X360KeyType.L2, down = false });
            }

        }
        if (pad == Gamepad.P2)
        {
            if (padValue > 0)
            {


                if (!_P2L2isDown)
                {
                    _P2L2isDown = true;
                    _controllers[(int)pad].ButtonL2 = true;
                    ButtonChanged(this, new X360InputEventArgs() { ControllerId = pad, button = X360KeyType.L2, down = true });
                }
            }
            else if (padValue <= 0 && _P2L2isDown)
            {
                _P2L2isDown = false;
                _controllers[(int)pad].ButtonL2 = false;
                ButtonChanged(this, new X360InputEventArgs() { ControllerId = pad, button = X360KeyType.L2, down = false });
            }
        }
    }

    /// <summary>
    /// Mirrors the left trigger check, using the R2 latches and ButtonR2 and the same threshold of
    /// 0.
    /// </summary>
    void CheckRightTriggerDownState( Gamepad pad, float padValue)
    {
        if (pad == Gamepad.P1)
        {
            if (padValue > 0)
            {


                if (!_P1R2isDown)
                {
                    _P1R2isDown = true;
                    _controllers[(int)pad].ButtonR2 = true;
                    ButtonChanged(this, new X360InputEventArgs() { ControllerId = pad, button = X360KeyType.R2, down = true });
                }
            }
            else if (padValue <= 0 && _P1R2isDown)
            {
                _P1R2isDown = false;
                _controllers[(int)pad].ButtonR2 = false;
                ButtonChanged(this, new X360InputEventArgs() { ControllerId = pad, button = X360KeyType.R2, down = false });
            }
        }
        if (pad == Gamepad.P2)
        {
            if (padValue > 0)
            {


                if (!_P2R2isDown)
                {
                    _P2R2isDown = true;
                    _controllers[(int)pad].ButtonR2 = true;
                    ButtonChanged(this, new X360InputEventArgs() { ControllerId = pad, button = X360KeyType.R2, down = true });
                }
            }
            else if (padValue <= 0 && _P2R2isDown)
            {
                _P2R2isDown = false;
                _controllers[(int)pad].ButtonR2 = false;
                ButtonChanged(this, new X360InputEventArgs() { ControllerId = pad, button = X360KeyType.R2, down = false });
            }
        }
    }

}
