// Stand-in for 2D Toolkit's tk2dRuntime.TileMap.TileInfo as this game extended it: the per-tile
// data of a tile map sprite, carrying the game's tile type (friction, sea, lava ...).
// It lives in src/ (not stubs/Plugins) because it holds the game's own Stage.TileType.
namespace tk2dRuntime.TileMap
{
	[System.Serializable]
	public class TileInfo
	{
		public Stage.TileType type;
	}
}
