using UnityEngine;
using System;
using System.Collections.Generic;

// Debug check of a map's level graph (MapManager.levelPath / levelWinterPath).
public class TestMap
{
	internal int[][] mapPaths;
	internal int startLevel;

	internal void TestMapConnections()
	{
		// The normal map keeps an empty entry 0 and is indexed by level; the winter map's entry 0 is startLevel.
		int offset = mapPaths[0].Length == 0 ? 0 : startLevel;
		HashSet<int> reached = new HashSet<int>() { startLevel };
		Queue<int> open = new Queue<int>(reached);
		while (open.Count > 0)
		{
			int level = open.Dequeue();
			foreach (int next in mapPaths[level - offset])
			{
				if (next - offset < 0 || next - offset >= mapPaths.Length)
				{
					Debug.Log("TestMap: level " + level + " links to unknown level " + next);
					continue;
				}
				if (Array.IndexOf(mapPaths[next - offset], level) < 0)
				{
					Debug.Log("TestMap: level " + level + " links to " + next + " but not back");
				}
				if (reached.Add(next))
				{
					open.Enqueue(next);
				}
			}
		}
		for (int i = offset == 0 ? 1 : 0; i < mapPaths.Length; i++)
		{
			if (!reached.Contains(i + offset))
			{
				Debug.Log("TestMap: level " + (i + offset) + " cannot be reached from " + startLevel);
			}
		}
	}
}
