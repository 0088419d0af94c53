/*
 * Holds the per-scene state of the Game scene and builds it from an Argument object. The static
 * Change methods store that argument in SceneService.argument["Game"] and then call
 * SceneService.Reset("Game"). When the instance wakes, it reads the argument back, turns the room
 * number into a key color and a difficulty, and copies the extra-mode and tutorial flags. On start
 * it picks the background music from the key color, hides the UI controller and activates the
 * puzzle. The argument must be stored before the scene resets, because OnAwake reads it only once.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Game Main/Game Scene/Game Scene")]
public class GameScene : SingletonBehaviour<GameScene>
{
	// Inspector

	[SerializeField]
	GamePuzzle			m_Puzzle;

	[SerializeField]
	UIHeader			m_Header;

	// User

	public override bool dontDestroyOnLoad
	{
		get { return false; }
	}

	public             UIHeader header
	{
		get { return m_Header; }
	}

	public             GamePuzzle puzzle
	{
		get { return m_Puzzle; }
	}

	public GameScore score
	{
		get; private set;
	}

	public GameResult result
	{
		get; private set;
	}

	public int keycolor
	{
		get; private set;
	}

	public int difficulty
	{
		get; private set;
	}

	public ExtraMode extra
	{
		get; private set;
	}

	public bool extraplaying
	{
		get; private set;
	}

	public bool tutorialplaying
	{
		get; private set;
	}

	protected override void OnAwake()
	{

		// These defaults stay in place when no Game argument is stored or it is not an Argument.
		score = new GameScore();
		result = new GameResult();
		keycolor = 0;
		difficulty = 0;
		extra = ExtraMode.None;
		extraplaying = false;
		var argument = SceneService.argument["Game"] as Argument;
		if (argument != null)
		{
			// Rooms 1 to 12 form a four-by-three grid. Key color repeats every four rooms (room
			// mod 4: 1 gives 2, 2 gives 3, 3 gives 1, 0 gives 0), and difficulty repeats every
			// three (room mod 3: 0 gives 0, 1 gives 1, 2 gives 2). For example, room 5 gives key
			// color 2 and difficulty 2. A room outside 1 to 12, such as the 0 from Change(),
			// leaves both at 0.
			if ((argument.room == 1) || (argument.room == 5) || (argument.room == 9))
			{
				keycolor = 2;
			}

			if ((argument.room == 2) || (argument.room == 6) || (argument.room == 10))
			{
				keycolor = 3;
			}

			if ((argument.room == 3) || (argument.room == 7) || (argument.room == 11))
			{
				keycolor = 1;
			}

			if ((argument.room == 4) || (argument.room == 8) || (argument.room == 12))
			{
				keycolor = 0;
			}

			if ((argument.room == 3) || (argument.room == 6) || (argument.room == 9) || (argument.room == 12))
			{
				difficulty = 0;
			}

			if ((argument.room == 1) || (argument.room == 4) || (argument.room == 7) || (argument.room == 10))
			{
				difficulty = 1;
			}

			if ((argument.room == 2) || (argument.room == 5) || (argument.room == 8) || (argument.room == 11))
			{
				difficulty = 2;
			}

			extra = (ExtraMode)argument.extra;
			extraplaying = argument.isextra;
			tutorialplaying = argument.istutorial;
		}
	}

	protected override void OnStart()
	{
		// Red is the fallback, so key color 0 or any value outside 1 to 3 plays the red track.
		var audio = AudioLabel.BgmGameRed;
		if (keycolor == 2)
		{
			audio = AudioLabel.BgmGameGreen;
		}

		if (keycolor == 3)
		{
			audio = AudioLabel.BgmGameYellow;
		}

		if (keycolor == 1)
		{
			audio = AudioLabel.BgmGameBlue;
		}

		if (keycolor == 0)
		{
			audio = AudioLabel.BgmGameRed;
		}

		AudioService.Play(audio, AudioPlay.IsStopped);
		UIController.Hide();
		// The puzzle is enabled only here, after the key color and difficulty are settled in
		// OnAwake.
		m_Puzzle.gameObject.SetActive(true);
	}

	// Static

	static public bool IsActive()
	{
		return SceneService.activate == "Game";
	}

	static public void Change()
	{
		// Room 0 matches none of the room checks in OnAwake, so this starts with key color 0 and
		// difficulty 0.
		Change(0);
	}

	static public void Change(int room)
	{
		var argument = new Argument();
		argument.room = room;
		argument.stage = 0;
		argument.tiara = 0;
		argument.extra = 0;
		argument.isextra = false;
		argument.istutorial = false;
		SceneService.argument["Game"] = argument;
		SceneService.Reset("Game");
	}

	static public void Change(int room, int rank, int stage, uint tiara, ExtraMode extra, bool isextra)
	{
		var argument = new Argument();
		argument.room = room;
		argument.stage = stage;
		argument.tiara = tiara;
		argument.extra = (int)extra;
		argument.isextra = isextra;
		argument.istutorial = false;
		SceneService.argument["Game"] = argument;
		SceneService.Reset("Game");
	}

	static public void ChangeTutorial()
	{
		// Only the tutorial flag is set. Room keeps its default of 0 and tiara its default of 0,
		// so no earned tiaras are shown.
		var argument = new Argument();
		argument.istutorial = true;
		SceneService.argument["Game"] = argument;
		SceneService.Reset("Game");
	}

	// Helper

	public class Argument
	{

		public int		room;
		public int		stage;
		/// <summary>
		/// Bit mask of earned tiaras. PuzzleCrown.Ready reads bits 0x1, 0x2 and 0x4 as tiaras 0, 1
		/// and 2.
		/// </summary>
		public uint		tiara;
		public int		extra;
		public bool		isextra;
		public bool		istutorial;

	}
}
