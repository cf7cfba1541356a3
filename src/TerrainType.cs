/// <summary>
/// The names become the terrain objects' tags, which Terrain and the editor read back.
/// </summary>
public enum TerrainType
{
	steel,
	fire,
	ice
}
