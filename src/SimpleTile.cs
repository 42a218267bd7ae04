/// <summary>
/// Flat tile of height 0.1 whose character is 'a', with no behaviour beyond Tile.
/// </summary>
public class SimpleTile : Tile
{
	public override float GetHeight()
	{
		return 0.1f;
	}

	public override char GetChar()
	{
		return 'a';
	}
}
