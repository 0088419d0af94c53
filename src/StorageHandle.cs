/*
 * Bundles a path, a StorageDocument, an object callback, a byte buffer and two integers as public
 * fields, with no logic.
 */
using UnityEngine;

public class StorageHandle
{
	public string path = null;
	public StorageDocument document = default(StorageDocument);
	public System.Action<object> finished = null;
	public byte[] data = null;
	public int position = 0;
	public int length = 0;
}
