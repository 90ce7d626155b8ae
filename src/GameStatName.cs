/// <summary>
/// Declares an empty class with no members or stat keys.
/// </summary>
public class GameStatName {
    }
