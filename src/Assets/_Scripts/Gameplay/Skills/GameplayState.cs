/// <summary>
/// State of the running battle that skills report to: the fatigue that the heroes' skills add to each side.
/// </summary>
public class GameplayState
{
    private static GameplayState instance;

    public static GameplayState Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameplayState();
            }
            return instance;
        }
    }

    public FatigueHud Hud { get; private set; }

    private GameplayState()
    {
        Hud = new FatigueHud();
    }

    /// <summary>
    /// The fatigue shown for the player's side and for the opponent's side.
    /// </summary>
    public class FatigueHud
    {
        public float PlayerFatigue { get; private set; }
        public float OpponentFatigue { get; private set; }

        public void AddPlayerFatigue(float ratio)
        {
            PlayerFatigue += ratio;
        }

        public void AddOpponentFatigue(float ratio)
        {
            OpponentFatigue += ratio;
        }
    }
}
