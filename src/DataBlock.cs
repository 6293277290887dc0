// The content of one map cell. The default value is an empty cell.
public struct DataBlock
{
	public Block block;
	public byte blockID;
	public BlockDirection direction;
	public byte energy;

	public DataBlock(Block block, BlockDirection direction)
	{
		this.block = block;
		this.blockID = block.id;
		this.direction = direction;
		this.energy = Constants.BlockFullEnergy;
	}

	public DataBlock(byte id, BlockDirection direction)
	{
		this.block = BlockSet.instance.GetBlock(id);
		this.blockID = id;
		this.direction = direction;
		this.energy = Constants.BlockFullEnergy;
	}

	public bool IsEmpty()
	{
		return block == null;
	}

	public bool IsBreakable()
	{
		return block != null && block.breakable;
	}
}
