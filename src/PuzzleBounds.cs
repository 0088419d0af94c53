/*
 * Every frame, stretches the side walls and raises the top wall and ceiling by the puzzle's
 * vertical opening, and spins the two gears in opposite directions from the left gear's height.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Game Main/Game Scene/Puzzle Bounds")]
public class PuzzleBounds : MonoBehaviour
{
	// Inspector

	[SerializeField]
	GamePuzzle		m_Parent;

	[SerializeField]
	GameObject		m_Ceil;

	[SerializeField]
	BoxCollider		m_Left;

	[SerializeField]
	BoxCollider		m_Right;

	[SerializeField]
	BoxCollider		m_Top;

	[SerializeField]
	BoxCollider		m_Bottom;

	[SerializeField]
	GameObject		m_GearLeft;

	[SerializeField]
	GameObject		m_GearRight;

	// Operation

	void Update()
	{
		var opening = m_Parent.hexes.vertical;
		// A height of 1800 + opening centred at opening / 2 keeps the bottom edge at -900 while
		// the top edge moves to 900 + opening.
		m_Left.size = new Vector3(51.0f, 1800.0f + opening, 74.0f);
		m_Left.center = new Vector3(0.0f, opening / 2.0f, 0.0f);
		m_Right.size = new Vector3(51.0f, 1800.0f + opening, 74.0f);
		m_Right.center = new Vector3(0.0f, opening / 2.0f, 0.0f);
		m_Top.center = new Vector3(0.0f, opening, 0.0f);
		m_Ceil.transform.localPositionSetY(opening + 582.0f);
		var py = m_GearLeft.transform.position.y;
		// One degree per three units of height: y = 1200 gives 400 mod 360 = 40 degrees.
		var deg = (py / 3.0f) % 360.0f;
		m_GearLeft.transform.localEulerAnglesSetZ(deg);
		m_GearRight.transform.localEulerAnglesSetZ(-deg);
	}
}
