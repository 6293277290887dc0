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

	// Each weapon damages the cells nearer than its radius to the hit (a ball of cells), no further; the floor of the map
	// never breaks.
	[Theory]
	[InlineData(ProjectileAmmoType.Pickaxe, 0, 0, 0, 1, 0, 0)]
	[InlineData(ProjectileAmmoType.BallistaAmmo, 1, 1, 1, 2, 0, 0)]
	[InlineData(ProjectileAmmoType.CatapultAmmo, 2, 2, 0, 2, 2, 1)]
	public void DamageReachesTheCellsWithinTheWeaponsRadius(ProjectileAmmoType type, int inX, int inY, int inZ, int outX, int outY, int outZ)
	{
		Play.Offline();
		Map map = Map.instance;
		Vector3i hit = new Vector3i(32, 2, 44);
		Vector3i inside = new Vector3i(hit.x + inX, hit.y + inY, hit.z + inZ), outside = new Vector3i(hit.x + outX, hit.y + outY, hit.z + outZ);
		Assert.False(map.GetBlock(inside).IsEmpty());
		Assert.False(map.GetBlock(outside).IsEmpty());

		map.ApplyDamage(hit, type, false);
		Assert.True(map.GetBlock(inside).energy < Constants.BlockFullEnergy);
		Assert.Equal(Constants.BlockFullEnergy, map.GetBlock(outside).energy);
		Assert.Equal("Unbreakable", map.GetBlock(new Vector3i(hit.x, 0, hit.z)).block.name);
		Assert.Empty(EngineHost.Exceptions);
	}
}
