/*
 * Grows an oak-style tree at pos by handing an LSystem, built from the map and the wood and leaf
 * blocks, an axiom, rules and probabilities.
 */
using System.Collections.Generic;
using UnityEngine;

public class OakTree : VoxelTree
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
			{ 'A',"[XFFFA] yyyy [XFFFA] yyyy [XFFFA]"},
			{ 'B',"[X222A]yyyy[X222A]yyyy[X222A]"}
		};

		// The axiom has six F symbols, then the single A that the 'A' rule rewrites.
		var axiom = "FFFFFFA";

		LSystem lsys = new LSystem(map, wood, leaf);

		lsys.Generate(pos, axiom, production_rules, branch_probabilities, 4, 40);

	}
}
