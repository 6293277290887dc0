/// <summary>
/// A block type with no members of its own. Map.IsSolid exempts CrossBlock by type, but not this.
/// </summary>
public class CubeBlock : Block
{
}
