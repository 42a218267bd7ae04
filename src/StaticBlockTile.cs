/// <summary>
/// Fixed block of height 1.0 whose character is 'g'.
/// </summary>
public class StaticBlockTile : Tile
{
	public override float GetHeight() { return 1.0f; }

	public override char GetChar() { return 'g'; }
}
