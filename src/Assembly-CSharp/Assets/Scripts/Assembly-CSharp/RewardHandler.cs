/// <summary>
/// Called when a task's reward has been given.
/// </summary>
public delegate void RewardHandler();
