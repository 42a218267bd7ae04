/// <summary>
/// Fixed block of height 0.58 whose character is 'h'.
/// </summary>
public class StaticHalfBlockTile : Tile
{
	public override float GetHeight() { return 0.58f; }

	public override char GetChar() { return 'h'; }
}
