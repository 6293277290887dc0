using System;
using UnityEngine;
using Xunit;

public class MapTests
{
	// Each kind grows from one call: its axiom's trunk straight up from the root, leaves above it.
	[Theory]
	[InlineData(typeof(OakTree), "Dark Wood", "Green Leaf", 6)]
	[InlineData(typeof(BirchTree), "Birch Wood", "Birch Leaf", 5)]
	[InlineData(typeof(PineTree), "Spruce Wood", "Spruce Leaf", 6)]
	[InlineData(typeof(RedTree), "Light Wood", "Red Leaf", 4)]
	[InlineData(typeof(SakuraTree), "Dark Wood", "Pink Leaf", 8)]
	public void EachTreeKindGrowsItsGrammarIntoTheMap(Type kind, string wood, string leaf, int trunk)
	{
		Play.Offline();
		Block woodBlock = BlockSet.instance.FindBlock(wood), leafBlock = BlockSet.instance.FindBlock(leaf);
		VoxelTree tree = (VoxelTree)new GameObject("Tree").AddComponent(kind);
		kind.GetField("wood").SetValue(tree, woodBlock);
		kind.GetField("leaf").SetValue(tree, leafBlock);
		Vector3i root = new Vector3i(32, 9, 44);

		tree.Generate(Map.instance, root);
		for (int y = 0; y < trunk; y++)
			Assert.Same(woodBlock, Play.BlockAt(root.x, root.y + y, root.z));
		int leaves = 0;
		for (int x = -12; x <= 12; x++)
			for (int y = trunk; y < 32 - root.y; y++)
				for (int z = -12; z <= 12; z++)
					if (Play.BlockAt(root.x + x, root.y + y, root.z + z) == leafBlock)
						leaves++;
		Assert.True(leaves > 10);
		Assert.Empty(EngineHost.Exceptions);
	}

	// A weapon damages the cells nearer than its radius to the hit (a ball of cells), no further; the floor of the map
	// never breaks.
	[Fact]
	public void DamageReachesTheCellsWithinTheWeaponsRadius()
	{
		Play.Offline();
		Map map = Map.instance;
		Vector3i hit = new Vector3i(32, 1, 44);
		Vector3i inside = new Vector3i(hit.x + 1, hit.y + 1, hit.z + 1), outside = new Vector3i(hit.x + 2, hit.y, hit.z), floor = new Vector3i(hit.x, 0, hit.z);
		Assert.False(map.GetBlock(inside).IsEmpty());
		Assert.False(map.GetBlock(outside).IsEmpty());

		map.ApplyDamage(hit, ProjectileAmmoType.BallistaAmmo, false);
		Assert.True(map.GetBlock(inside).energy < Constants.BlockFullEnergy);
		Assert.Equal(Constants.BlockFullEnergy, map.GetBlock(outside).energy);
		Assert.Equal(Constants.BlockFullEnergy, map.GetBlock(floor).energy);
		Assert.Empty(EngineHost.Exceptions);
	}
}
