/// <summary>
/// Int-backed game states: Menu 0, GamePlay 1, GameOver 2, Credits 3.
/// </summary>
public enum GameState : int {
    Menu,
    GamePlay,
    GameOver,
    Credits,
}
