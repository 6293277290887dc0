/*
 * Grows a red tree at pos by passing an axiom, rules and probabilities to an LSystem built from
 * the map, wood and leaf.
 */
using System.Collections.Generic;
using UnityEngine;

public class RedTree : VoxelTree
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

		// Only 'A' has a production rule, although the probability table also lists 'B'.
		var production_rules = new Dictionary<char, string>
		{
			{ 'A',"YY[x 1F 1F AA]"}
		};

		var axiom = "1111 AAAA";

		LSystem lsys = new LSystem(map, wood, leaf);

		lsys.Generate(pos, axiom, production_rules, branch_probabilities, 4, 40);

	}
}
