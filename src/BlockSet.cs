/*
 * On Awake, reads the Blocks text resource one line at a time and builds a CrossBlock or CubeBlock
 * for each line. Each block is kept both in a list in file order and in a 256-slot array indexed
 * by its id.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockSet : MonoBehaviour
{
	public static BlockSet instance;

	// Atlas tiles per row and column of the block texture.
	const int AtlasTiles = 16;

	List<Block> blocks = new List<Block>();
	/// <summary>
	/// A byte id always fits the 256 slots; a later line with the same id replaces the earlier one
	/// here, but both stay in the list.
	/// </summary>
	Block[] byId = new Block[256];

	void Awake()
	{
		instance = this;
		// Resources/Blocks holds one block a line: id;name;kind;listable;fluid;breakable;faces,
		// where faces are atlas tiles "column,row" separated by spaces.
		string[] lines = Resources.Load<TextAsset>("Blocks").text.Split('\n');
		foreach (string line in lines)
		{
			string l = line.Trim();
			if (l.Length == 0 || l[0] == '#')
			{
				continue;
			}
			string[] f = l.Split(';');
			// The kind "cross" makes a CrossBlock; any other kind makes a CubeBlock.
			Block block = f[2] == "cross" ? (Block)new CrossBlock() : new CubeBlock();
			block.id = byte.Parse(f[0]);
			block.name = f[1];
			block.listable = f[3] == "1";
			block.fluid = f[4] == "1";
			block.breakable = f[5] == "1";
			string[] tiles = f[6].Split(' ');
			block.faces = new Face[tiles.Length];
			for (int i = 0; i < tiles.Length; i++)
			{
				string[] t = tiles[i].Split(',');
				block.faces[i] = new Face();
				// A tile "3,2" becomes the texture rect (0.1875, 0.125, 0.0625, 0.0625).
				block.faces[i].rect = new Rect(int.Parse(t[0]) / (float)AtlasTiles, int.Parse(t[1]) / (float)AtlasTiles, 1f / AtlasTiles, 1f / AtlasTiles);
			}
			blocks.Add(block);
			byId[block.id] = block;
		}
	}

	public List<Block> GetBlocks()
	{
		return blocks;
	}

	public Block FindBlock(string name)
	{
		// Returns the first block in file order with this name, or null if there is none.
		foreach (Block block in blocks)
		{
			if (block.name == name)
			{
				return block;
			}
		}
		return null;
	}

	public Block GetBlock(byte id)
	{
		// Ids that no line defined give null.
		return byId[id];
	}
}
