/// <summary>
/// Stored in one byte with explicit values; None, 0, is the default.
/// </summary>
public enum Team : byte
{
	None = 0,
	Red = 1,
	Blue = 2
}
