/*
 * Builds a birch-style tree at pos by passing an axiom, rewrite rules and branch probabilities to
 * an LSystem made from the map and the wood and leaf blocks.
 */
using System.Collections.Generic;
using UnityEngine;

public class BirchTree : VoxelTree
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
			{ 'A',"111B"},
			{ 'B',"yy[XXX-2-2-2-2-2]BB"}
		};

		var axiom = "11111AAA";

		LSystem lsys = new LSystem(map, wood, leaf);

		lsys.Generate(pos, axiom, production_rules, branch_probabilities, 4, 40);


	}
}
