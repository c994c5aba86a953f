using UnityEngine;
using System.Collections.Generic;
using System.Linq;

internal static class LevelData
{
	// Enemy ids in the order the levels bring them in; the first 15 are the ones endless pools.
	static readonly int[] enemyOrder = { 0, 7, 8, 9, 38, 12, 10, 42, 37, 27, 13, 43, 34, 35, 45, 91, 92 };

	// Tree x positions per level, 8 apart. Row 0 is endless: only its length counts, the positions are rolled each run.
	internal static int[][] levelTreePos = Enumerable.Range(0, 217).Select(level => Enumerable.Range(1, level == 0 ? 8 : 2 + level % 3).Select(i => i * 8).ToArray()).ToArray();

	internal static int[,] GetSpawnList(int level)
	{
		int types = level > 66 ? enemyOrder.Length : Mathf.Clamp(1 + (level + 2) / 4, 1, 15);
		return SpawnList(Mathf.Clamp(2 + level / 10, 2, 6), Mathf.Clamp(3 + level / 8, 3, 10), types, 4, GameManager.factoryLevels.Contains(level));
	}

	internal static int[,] GetEndlessSpawnList(int n)
	{
		return SpawnList(2, 6 + n / 2, Mathf.Clamp(3 + n, 3, 15), 3, false);
	}

	internal static int[,] GetEndlessSpawnListStart(int n)
	{
		return SpawnList(1, 5, 1 + n / 2, 4, false);
	}

	// The sleeping truck at the end of a story level.
	internal static int GetBaseHP(int level)
	{
		return 100 + level * 20;
	}

	// Rows of {delay in seconds, enemy id}: waves of enemies, each after a wave banner (-1), the last one's -2.
	// A factory level ends with its big truck.
	static int[,] SpawnList(int waves, int size, int types, int delay, bool factory)
	{
		List<int> enemies = new List<int>();
		for (int wave = 0; wave < waves; wave++)
		{
			if (wave > 0)
			{
				enemies.Add(wave == waves - 1 ? -2 : -1);
			}
			for (int i = 0; i < size; i++)
			{
				enemies.Add(enemyOrder[(wave + i) % types]);
			}
		}
		if (factory)
		{
			enemies.Add(49);
		}
		int[,] list = new int[enemies.Count, 2];
		for (int i = 0; i < enemies.Count; i++)
		{
			list[i, 0] = delay;
			list[i, 1] = enemies[i];
		}
		return list;
	}
}
