/*
 * Changed columns queue under a lock and are drained by one background thread, which the first
 * ColumnChanged call starts and which never stops; it passes each column to
 * MapLightComputer.ComputeColumn with the current Map and SunLightmap.
 */
using System.Collections.Generic;
using System.Threading;

// Recomputes the sunlight of changed map columns on a background thread while runThread is true.
public class SunLightComputer
{
	public static volatile bool runThread;

	static Queue<Vector3i> columns = new Queue<Vector3i>();
	static Thread thread;

	public static void ColumnChanged(int x, int z)
	{
		lock (columns)
		{
			columns.Enqueue(new Vector3i(x, 0, z));
			if (thread == null)
			{
				thread = new Thread(Run);
				thread.IsBackground = true;
				thread.Start();
			}
		}
	}

	static void Run()
	{
		while (true)
		{
			Vector3i column = new Vector3i();
			bool found = false;
			if (runThread)
			{
				lock (columns)
				{
					if (columns.Count > 0)
					{
						column = columns.Dequeue();
						found = true;
					}
				}
			}
			Map map = Map.instance;
			SunLightmap lightmap = SunLightmap.instance;
			// A column dequeued while either instance is null is dropped, not requeued.
			if (found && (object)map != null && lightmap != null)
			{
				MapLightComputer.ComputeColumn(lightmap, map, column.x, column.z);
			}
			else if (!found)
			{
				Thread.Sleep(20);
			}
		}
	}
}
