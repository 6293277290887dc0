/// <summary>
/// Six axis directions of a block face, stored as a byte.
/// </summary>
public enum BlockDirection : byte
{
	Z_PLUS,
	X_PLUS,
	Z_MINUS,
	X_MINUS,
	Y_PLUS,
	Y_MINUS
}
