/*
 * Lists the broad item categories that ServerTypes.ToKind chooses from when it classifies a server
 * item code.
 */
using UnityEngine;

public enum ItemKind {
	None = 0,

	Currency,
	Tiara,
	Drop,
	Maidrop,
	PriItem,
}
