public class Chunk
{
	// Edge length of a chunk in blocks; map sizes are whole chunks.
	public const int SIZE = 16;
}
