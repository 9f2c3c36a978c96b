/// <summary>
/// Level-based building whose Initialize adds nothing beyond the base Building setup.
/// </summary>
public class DecorationAlphabet : Building
{
    public DecorationAlphabet(int level) : base(level)
    {
    }

    public DecorationAlphabet(int x, int y, int level) : base(x, y, level)
    {
    }

	protected override void Initialize()
	{
		base.Initialize();
	}
}
