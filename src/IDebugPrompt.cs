/*
 * Declares an internal contract for running a text command and getting an untyped result.
 */
using UnityEngine;

interface IDebugPrompt {
	object Command(string command);
}
