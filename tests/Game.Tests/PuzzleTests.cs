using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The Game scene as GameScene.Change loads it, and its board (PuzzleHexes) as GamePuzzle joins it.
public class PuzzleTests
{
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	// Loads "Game" for the room; the scene data's own wiring is added: each puzzle part's m_Parent points back at
	// the GamePuzzle above it, and the drop prefab holds a DropBehaviour with its parts.
	static GamePuzzle LoadGame(int room, int stage)
	{
		GameScene.Change(room, 1, stage, 0, ExtraMode.None, false);
		EngineHost.DefineScene("DropPrefab", typeof(DropBehaviour));
		SceneManager.LoadScene("DropPrefab", LoadSceneMode.Additive);
		EngineHost.Frame();
		GamePuzzle puzzle = GameScene.instance.puzzle;
		foreach (MonoBehaviour part in puzzle.gameObject.GetComponentsInChildren<MonoBehaviour>())
		{
			FieldInfo parent = part.GetType().GetField("m_Parent", Any);
			if (parent != null && parent.FieldType == typeof(GamePuzzle)) parent.SetValue(part, puzzle);
		}
		typeof(GamePuzzle).GetField("m_Drop", Any).SetValue(puzzle, EngineHost.Find("DropBehaviour"));
		return puzzle;
	}

	// The board's cells: the drops shown and the empty cells next to them.
	static List<DropBehaviour> Cells(PuzzleHexes hexes)
	{
		var shown = hexes.gameObject.GetComponentsInChildren<DropBehaviour>().Where(d => d.name.Contains(":") && !d.name.StartsWith("change")).ToList();
		return shown.Concat(shown.SelectMany(d => d.hex.node)).Where(d => d != null).Distinct().ToList();
	}

	// A shot of that colour at the empty cell's place.
	static DropBehaviour Shot(GamePuzzle puzzle, DropBehaviour cell, int identity)
	{
		DropBehaviour shot = ((GameObject)Object.Instantiate(puzzle.drop)).GetComponent<DropBehaviour>();
		shot.SetIdentity(identity);
		shot.transform.position = cell.transform.position;
		return shot;
	}

	[Fact]
	public void TheRoomGivesTheKeyColourAndTheDifficulty()
	{
		using (new PartsHost("Test"))
		{
			LoadGame(5, 1);
			Assert.Equal(2, GameScene.instance.keycolor);
			Assert.Equal(2, GameScene.instance.difficulty);
			LoadGame(3, 1);
			Assert.Equal(1, GameScene.instance.keycolor);
			Assert.Equal(0, GameScene.instance.difficulty);
		}
	}

	[Fact]
	public void AShotMatchingThreeErasesThemAndAShotThatDoesNotMatchStays()
	{
		using (new PartsHost("Test"))
		{
			GamePuzzle puzzle = LoadGame(5, 2);
			PuzzleHexes hexes = puzzle.hexes;
			hexes.Load();
			List<DropBehaviour> cells = Cells(hexes);
			Assert.Contains(cells, c => c.identity != 0);

			// an empty cell touching two drops of one colour that touch each other
			DropBehaviour target = null;
			int colour = 0;
			foreach (DropBehaviour cell in cells.Where(c => c.identity == 0))
			{
				foreach (DropBehaviour n in cell.hex.node.Where(n => n != null && n.identity >= 1 && n.identity <= 9))
				{
					if (n.hex.node.Any(m => m != null && m != cell && m.identity == n.identity)) { target = cell; colour = n.identity; break; }
				}
				if (target != null) break;
			}
			Assert.NotNull(target);
			int before = cells.Count(c => c.identity != 0);

			DropCast[] matched, falled;
			Assert.True(hexes.Launched(Shot(puzzle, target, colour), out matched, out falled));
			Assert.NotNull(matched);
			Assert.True(matched.Length >= 3);
			Assert.Equal(0, target.identity);
			int erased = matched.Length + (falled == null ? 0 : falled.Length);
			Assert.Equal(before + 1 - erased, Cells(hexes).Count(c => c.identity != 0));

			// a colour none of its neighbours has stays where it lands
			DropBehaviour lone = Cells(hexes).First(c => c.identity == 0 && c.hex.node.Any(n => n != null && n.identity != 0)
				&& c.hex.node.All(n => n == null || n.identity != 9));
			Assert.True(hexes.Launched(Shot(puzzle, lone, 9), out matched, out falled));
			Assert.Null(matched);
			Assert.Equal(9, lone.identity);
		}
	}
}
