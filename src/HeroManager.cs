/// <summary>
/// Session holder for hero handling, kept by RuntimeData (_heroManager). The hero rows themselves
/// live in RuntimeDB (heroBagTable, cardTable).
/// </summary>
public class HeroManager
{
}
