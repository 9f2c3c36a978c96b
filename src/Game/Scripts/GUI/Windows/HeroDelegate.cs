/// <summary>
/// A filter of HeroListWindow: whether the hero on the given button can be chosen.
/// </summary>
public delegate bool HeroDelegate(Hero hero, HeroCreatingButtonScript hisButton);
