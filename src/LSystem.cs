using System.Collections.Generic;
using System.Text;
using UnityEngine;

// Grows a tree of wood and leaf blocks into the map from a bracketed L-system grammar.
public class LSystem
{
	// Turn per X/x (pitch) and Y/y (yaw) symbol, and per '-' (a fifth of a turn around).
	const float Angle = 30f;
	const float RingAngle = 72f;

	// A bud fills its cell and the cells above and beside it.
	static readonly Vector3[] Bud = { new Vector3(0f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(1f, 0f, 0f), new Vector3(-1f, 0f, 0f), new Vector3(0f, 0f, 1f), new Vector3(0f, 0f, -1f) };

	Map map;
	Block wood, leaf;

	public LSystem(Map map, Block wood, Block leaf)
	{
		this.map = map;
		this.wood = wood;
		this.leaf = leaf;
	}

	// Each rewrite replaces every symbol that has a rule by its rule with the symbol's
	// probability, and drops it otherwise. The result is drawn by a turtle that starts at pos
	// heading up: 1 places wood and 2 places a leaf and both step forward, F steps forward
	// placing wood, X/x pitch, Y/y and - yaw, [ and ] save and restore the turtle, and an A or B
	// left after the last rewrite becomes a bud of leaves. Blocks go no further than size from pos.
	public void Generate(Vector3i pos, string axiom, Dictionary<char, string> rules, Dictionary<char, float> probabilities, int iterations, int size)
	{
		// Seeded by the position, so every client grows the same tree there.
		System.Random random = new System.Random(pos.x * 73856093 ^ pos.y * 19349663 ^ pos.z * 83492791);
		string current = axiom;
		for (int i = 0; i < iterations; i++)
		{
			StringBuilder next = new StringBuilder();
			foreach (char c in current)
			{
				string rule;
				if (!rules.TryGetValue(c, out rule))
				{
					next.Append(c);
					continue;
				}
				float probability;
				if (!probabilities.TryGetValue(c, out probability) || random.NextDouble() < probability)
				{
					next.Append(rule);
				}
			}
			current = next.ToString();
		}

		Vector3 position = (Vector3)pos + new Vector3(0.5f, 0.5f, 0.5f);
		float pitch = 0f, yaw = 0f;
		// Holds the saved turtles: a position, then the pitch and yaw.
		Stack<Vector3> stack = new Stack<Vector3>();
		foreach (char c in current)
		{
			// Heading from the pitch away from straight up and the yaw around it.
			Vector3 heading = Quaternion.Euler(0f, yaw, 0f) * (Quaternion.Euler(pitch, 0f, 0f) * Vector3.up);
			switch (c)
			{
				case '1':
				case 'F':
					Place(position, wood, pos, size);
					position += heading;
					break;
				case '2':
					Place(position, leaf, pos, size);
					position += heading;
					break;
				case 'X':
					pitch += Angle;
					break;
				case 'x':
					pitch -= Angle;
					break;
				case 'Y':
					yaw += Angle;
					break;
				case 'y':
					yaw -= Angle;
					break;
				case '-':
					yaw += RingAngle;
					break;
				case '[':
					stack.Push(position);
					stack.Push(new Vector3(pitch, yaw, 0f));
					break;
				case ']':
					if (stack.Count > 0)
					{
						Vector3 turn = stack.Pop();
						pitch = turn.x;
						yaw = turn.y;
						position = stack.Pop();
					}
					break;
				case 'A':
				case 'B':
					foreach (Vector3 offset in Bud)
					{
						Place(position + offset, leaf, pos, size);
					}
					break;
			}
		}
	}

	void Place(Vector3 position, Block block, Vector3i root, int size)
	{
		Vector3i cell = new Vector3i(Mathf.FloorToInt(position.x), Mathf.FloorToInt(position.y), Mathf.FloorToInt(position.z));
		int dx = cell.x - root.x, dy = cell.y - root.y, dz = cell.z - root.z;
		// Wood may replace the tree's own leaves; nothing else is overwritten.
		Block old = map.GetBlock(cell).block;
		if (dx * dx + dy * dy + dz * dz > size * size || (old != null && !(block == wood && old == leaf)))
		{
			return;
		}
		map.PlaceBlock(cell, new DataBlock(block, BlockDirection.Y_PLUS), false, true);
	}
}
