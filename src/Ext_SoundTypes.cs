/*
 * Names every sound clip in a single enum split into BGM, jingle and sound-effect blocks, and
 * separately lists the ways a play request can be handled.
 */
using UnityEngine;

public enum AudioLabel {
	/// <summary>
	/// None sits at -1, outside the sequence of clips that begins at BgmTitle, 0.
	/// </summary>
	None = -1,

	// BGM (ここから)
	BgmTitle = 0,
	BgmGameRed,
	BgmGameBlue,
	BgmGameGreen,
	BgmGameYellow,
	BgmLady,
	// BGM (ここまで)

	// Jingle (ここから)
	JingleResult,
	JingleLevelUP,
	JingleRankUP,
	// Jingle (ここまで)

	// Se (ここから)
	SeAgree,
	SeCancel,
	SeSceneMove,
	SePopup,
	SeRoulette,
	SeGacha,
	SeDropLaunch,
	SeDropHit,
	/// <summary>
	/// The eight erase sounds are contiguous, 17 to 24, so SeDropErase1 + 2 is SeDropErase3.
	/// </summary>
	SeDropErase1,
	SeDropErase2,
	SeDropErase3,
	SeDropErase4,
	SeDropErase5,
	SeDropErase6,
	SeDropErase7,
	SeDropErase8,
	SeDropTiara,
	SeMaidropBurn,
	SeMaidropPierce,
	SeMaidropExplode,
	SeMaidropFlash,
	SeMaidbombStart,
	SeMaidbombAction,
	SeObstracleRockHit,
	SeObstracleRockBreak,
	SeObstracleBumper,
	SePuzzleFalldown,
	SePuzzleGameOver,
	SeItemUse,
	/// <summary>
	/// Sits at the end of the list, at 38, away from SeSceneMove, which is 11.
	/// </summary>
	SeSceneMoveOut,
	// Se (ここまで)
}

public enum AudioPlay {
	None = 0,

	Restart,
	IsStopped,
}
