/// <summary>
/// Sound materials, from FLESH at 0 through STONE at 4.
/// </summary>
public enum SoundMaterial
{
	FLESH,
	IRON,
	WOOD,
	BONE,
	STONE
}
