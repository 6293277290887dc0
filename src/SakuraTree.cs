/*
 * Grows a sakura-style tree at pos through an LSystem built from the map and the wood and leaf
 * blocks.
 */
using System.Collections.Generic;
using UnityEngine;

public class SakuraTree : VoxelTree
{
	public Block wood;

	public Block leaf;

	public override void Generate(Map map, Vector3i pos)
	{

		// Here 'A' gets probability 0.8, where the other trees give it 1.
		var branch_probabilities = new Dictionary<char, float>
		{
			{ 'A', 0.8f },
			{ 'B', 0.8f }
		};


		var production_rules = new Dictionary<char, string>
		{
			{ 'A',"YY[B]"},
			{ 'B',"yxx22222B"}
		};
		var axiom = "11111111 AAAAA";

		LSystem lsys = new LSystem(map, wood, leaf);

		lsys.Generate(pos, axiom, production_rules, branch_probabilities, 4, 40);
	}

}
