/// <summary>
/// Progress values of TutorialType.END: INIT until the main tutorial is finished.
/// </summary>
public enum TutorialEnd {
	INIT = 0,
	UNTIL_LEVEL_7 = 1
}
