/// <summary>
/// Holds the GameState enum passed to level generation: menu or play.
/// </summary>
public class Game {
    public enum GameState {
        Menu,
        Play
    }
}
