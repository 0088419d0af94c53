/*
 * Defines the interior furniture kinds and the save contract, with the enums the contract uses for
 * its scope, its outcome and its storage location.
 */
using UnityEngine;

// ----

public enum InteriorType {
	/// <summary>
	/// Wall and Floor come before the furniture pieces; values run on implicitly from None at 0.
	/// </summary>
	None = 0,

	Wall,
	Floor,

	Drawer,
	Dresser,
	Bed,
	Hanger,
	Stand,
	Chair,
	Closet,
	Table,
	Picture,
}

// ----

public interface ISave {
	string location { get; set; }
	StorageDocument document { get; set; }
	SaveEncrypt encrypt { get; set; }

	bool Exists();
	void Delete();
	SaveResult Save();
	SaveResult Load();
	void Encode(object argument);
	object Decode();
}

public enum SaveType {
	/// <summary>
	/// All is 0 and each member after it names one area of saved data.
	/// </summary>
	All = 0,
	Profile,
	Download,
	Currency,
	Option,
	Inventory,
	Factory,
	Maid,
	Decorate,
	Notice,
}

/// <summary>
/// Success is 0, so any nonzero result marks a failure, and each later member names one cause.
/// </summary>
public enum SaveResult {
	Success = 0,
	Failed,
	FailedExist,
	FailedSpace,
	FailedPassword,
	FailedEncryption,
	FailedCorrupted,
}

/// <summary>
/// PersistentAndCloudBackup is 0, the default value, and Unknown comes last.
/// </summary>
public enum StorageDocument {
	PersistentAndCloudBackup = 0,
	Persistent,
	Cache,
	Unknown,
}
