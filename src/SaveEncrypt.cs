using UnityEngine;

/// <summary>
/// 
/// Save SaveEncrypt contain all encryption properties, this is passed to SaveData class.
/// 
/// </summary>
public class SaveEncrypt
{
    /// <summary>
    /// The same password and iteration are passed to both Encrypt and Decrypt.
    /// </summary>
    public string password;

    /// <summary>
    /// iteration is the strength value passed to the encryption.
    /// </summary>
    public int iteration;
}
