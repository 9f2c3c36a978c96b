/// <summary>
/// What the loaded scene is doing (Main.gameplayType); GUIScript builds the GUI layer for each of them.
/// Parts of the game name the same gameplay differently: those names stand for the same values.
/// </summary>
public enum GameplayType
{
    /// <summary>
    /// Every name below shares a value with Attack or Defence, so one switch cannot list two of
    /// them as separate cases.
    /// </summary>
    Village = 0,
    Attack,
    Defence,
    View,
    Edit,
    Benchmark,
    Arena,

    // Other names of Attack: a battle against a village or a dungeon, Main.selectedType tells which.
    Combat = Attack,
    Battle = Attack,
    Campaign = Attack,
    PVE = Attack,
    PvE = Attack,
    Pve = Attack,
    TvT = Attack,
    Input = Attack,
    SingleMatch = Attack,
    WildHunt = Attack,

    // Other name of Defence.
    DEFENCE = Defence
}
