/// <summary>
/// The package hooks that AssetBundleService hands to AssetBundleLoader.
/// Decrypt is the package decryption hook. The packages' encryption hides the game's resources
/// from a reader, so no decoder is written here: the bytes are left as they are (the server
/// stand-in serves plain package bytes).
/// </summary>
public static class AssetBundleSolutionProperty
{
	public static void Decrypt(string path, ref byte[] bin)
	{
	}
}
