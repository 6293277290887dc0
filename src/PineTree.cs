/*
 * Grows a pine-style tree at pos through an LSystem built from the map and the two block types.
 */
using System.Collections.Generic;
using UnityEngine;

public class PineTree : VoxelTree
{
	public Block wood;

	public Block leaf;


	public override void Generate(Map map, Vector3i pos)
	{

		var branch_probabilities = new Dictionary<char, float>
		{
			{ 'A', 1f },
			{ 'B', 0.8f }
		};


		var production_rules = new Dictionary<char, string>
		{
			{ 'A',"y[B]AAA"},
			{ 'B',"xxx22222"}
		};


		// The axiom holds four A symbols, each a point where the 'A' rule can be applied.
		var axiom = "111111A 1111A 1111A 1111A";

		LSystem lsys = new LSystem(map, wood, leaf);

		lsys.Generate(pos, axiom, production_rules, branch_probabilities, 4, 40);

	}
}
