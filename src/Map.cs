using System.Collections.Generic;
using UnityEngine;

public class Map : MonoBehaviour
{
	public static Map instance;

	// Size in blocks.
	public int SizeX, SizeY, SizeZ;

	// One entry a cell, y first, then z, then x.
	byte[] ids;
	byte[] energies;
	byte[] directions;

	// Cells changed since the map was loaded, in the order of their first change.
	List<int> modified = new List<int>();
	HashSet<int> modifiedSet = new HashSet<int>();

	GameObject particlePrefab;

	void Awake()
	{
		instance = this;
		particlePrefab = Resources.Load<GameObject>("BlockParticle");
	}

	public void Init(int sizeX, int sizeY, int sizeZ, byte[] cells)
	{
		SizeX = sizeX;
		SizeY = sizeY;
		SizeZ = sizeZ;
		ids = cells;
		energies = new byte[cells.Length];
		directions = new byte[cells.Length];
		for (int i = 0; i < cells.Length; i++)
		{
			if (cells[i] != 0)
			{
				energies[i] = Constants.BlockFullEnergy;
			}
		}
	}

	bool Inside(int x, int y, int z)
	{
		return x >= 0 && y >= 0 && z >= 0 && x < SizeX && y < SizeY && z < SizeZ;
	}

	int Index(int x, int y, int z)
	{
		return (x * SizeZ + z) * SizeY + y;
	}

	Vector3i Position(int i)
	{
		return new Vector3i(i / SizeY / SizeZ, i % SizeY, i / SizeY % SizeZ);
	}

	public DataBlock GetBlock(Vector3i pos)
	{
		DataBlock block = new DataBlock();
		if (Inside(pos.x, pos.y, pos.z))
		{
			int i = Index(pos.x, pos.y, pos.z);
			block.blockID = ids[i];
			block.block = BlockSet.instance.GetBlock(ids[i]);
			block.direction = (BlockDirection)directions[i];
			block.energy = energies[i];
		}
		return block;
	}

	// Blocks stop movement and sunlight; water and cross blocks do not. Outside the map the
	// sides and the bottom are solid and the sky above is not.
	public bool IsSolid(Vector3i pos)
	{
		if (pos.y >= SizeY)
		{
			return false;
		}
		if (!Inside(pos.x, pos.y, pos.z))
		{
			return true;
		}
		Block block = BlockSet.instance.GetBlock(ids[Index(pos.x, pos.y, pos.z)]);
		return (object)block != null && !block.fluid && !(block is CrossBlock);
	}

	public bool IsFluid(Vector3i pos)
	{
		Block block = GetBlock(pos).block;
		return block != null && block.fluid;
	}

	// Highest non-empty y in the column, or -1 when the column is empty or outside the map.
	public int GetMaxY(int x, int z)
	{
		for (int y = SizeY - 1; y >= 0 && Inside(x, y, z); y--)
		{
			if (ids[Index(x, y, z)] != 0)
			{
				return y;
			}
		}
		return -1;
	}

	// updateLight queues the column for the sunlight thread.
	public void PlaceBlock(Vector3i pos, DataBlock block, bool send, bool updateLight)
	{
		if (!Inside(pos.x, pos.y, pos.z))
		{
			return;
		}
		SetCell(Index(pos.x, pos.y, pos.z), block.blockID, block.energy, (byte)block.direction, updateLight);
		if (send)
		{
			GameManager.me.networkManager.PlaceBlock(pos, block);
		}
	}

	// Damages the blocks within the ammo's radius of pos; answers true when the block at pos breaks.
	public bool ApplyDamage(Vector3i pos, ProjectileAmmoType type, bool send)
	{
		int damage = Constants.DamageFireToMap;
		int radius = 1;
		switch (type)
		{
			case ProjectileAmmoType.Pickaxe:
				damage = Constants.PickaxeDamagePerHit;
				radius = Constants.PickaxeDamageRadius;
				break;
			case ProjectileAmmoType.CatapultAmmo:
				damage = Constants.DamageCatapultToMap;
				radius = Constants.CatapultDamageRadius;
				break;
			case ProjectileAmmoType.BallistaAmmo:
				damage = Constants.DamageBallistaToMap;
				radius = Constants.BallistaDamageRadius;
				break;
			case ProjectileAmmoType.Arrow:
				damage = Constants.DamageArrowToMap;
				radius = Constants.ArrowDamageRadius;
				break;
			case ProjectileAmmoType.GiantAxe:
				damage = Constants.DamageGiantToMap;
				break;
		}

		if (send)
		{
			GameManager.me.networkManager.ApplyDamage(pos, (byte)type);
		}

		Block hitBlock = GetBlock(pos).block;
		bool broken = false;
		// Every cell closer than the radius to pos takes the full damage.
		for (int x = 1 - radius; x < radius; x++)
		{
			for (int y = 1 - radius; y < radius; y++)
			{
				for (int z = 1 - radius; z < radius; z++)
				{
					if (x * x + y * y + z * z < radius * radius && DamageCell(new Vector3i(pos.x + x, pos.y + y, pos.z + z), damage) && x == 0 && y == 0 && z == 0)
					{
						broken = true;
					}
				}
			}
		}

		if (type == ProjectileAmmoType.CatapultAmmo && DigSoundManager.me != null && hitBlock != null)
		{
			DigSoundManager.me.PlayCatapultSFX(hitBlock.name, pos);
		}
		return broken;
	}

	bool DamageCell(Vector3i pos, int damage)
	{
		DataBlock block = GetBlock(pos);
		if (!block.IsBreakable())
		{
			return false;
		}
		int i = Index(pos.x, pos.y, pos.z);
		if (block.energy > damage)
		{
			SetCell(i, block.blockID, (byte)(block.energy - damage), directions[i], false);
			return false;
		}
		if (particlePrefab != null)
		{
			// The particles take their look from the block, so they are set before it is removed.
			GameObject particles = (GameObject)Instantiate(particlePrefab, (Vector3)pos + Vector3.one / 2f, Quaternion.identity);
			particles.GetComponent<ParticleManager>().SetParticleInfo(pos);
			Destroy(particles, 1f);
		}
		SetCell(i, 0, 0, 0, true);
		return true;
	}

	void SetCell(int i, byte id, byte energy, byte direction, bool updateLight)
	{
		ids[i] = id;
		energies[i] = energy;
		directions[i] = direction;
		if (modifiedSet.Add(i))
		{
			modified.Add(i);
		}
		if (updateLight)
		{
			Vector3i pos = Position(i);
			SunLightComputer.ColumnChanged(pos.x, pos.z);
		}
	}

	public Vector3[] SerializeModificationsIndex()
	{
		Vector3[] index = new Vector3[modified.Count];
		for (int i = 0; i < index.Length; i++)
		{
			index[i] = Position(modified[i]);
		}
		return index;
	}

	public byte[] SerializeModificationsID()
	{
		return Serialize(ids);
	}

	public byte[] SerializeModificationsEnergy()
	{
		return Serialize(energies);
	}

	public byte[] SerializeModificationsDirection()
	{
		return Serialize(directions);
	}

	byte[] Serialize(byte[] cells)
	{
		byte[] values = new byte[modified.Count];
		for (int i = 0; i < values.Length; i++)
		{
			values[i] = cells[modified[i]];
		}
		return values;
	}

	// Writes the changed cells another client sent, so this map matches its map.
	public void DeserializeModifications(Vector3[] index, byte[] id, byte[] energy, byte[] direction)
	{
		for (int i = 0; i < index.Length; i++)
		{
			int x = Mathf.RoundToInt(index[i].x), y = Mathf.RoundToInt(index[i].y), z = Mathf.RoundToInt(index[i].z);
			if (Inside(x, y, z))
			{
				SetCell(Index(x, y, z), id[i], energy[i], direction[i], true);
			}
		}
	}
}
