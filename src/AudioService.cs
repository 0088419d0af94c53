/// <summary>
/// Plays, stops and adjusts game sounds through one AudioPlayer found under /Audio, turning each
/// AudioLabel into the player's label string by using the enum value as an index into the player's
/// labels array. Ready must run first; until it finds a player, every call does nothing and reports
/// false, or -1 for GetPlaying. Volume settings are on or off: the bgm or se option gives 1 or 0,
/// IsBGM picks which one applies to a label, and the setting is reapplied before each play so
/// option changes take effect on the next Play.
/// </summary>
public static class AudioService
{
	private static AudioPlayer m_Player;
	private static string[] m_Labels;
	private static float bgmVolume {
		get {
			return GlobalInstance.option.bgm != 0 ? 1f : 0f;
		}
	}
	private static float seVolume {
		get {
			return GlobalInstance.option.se != 0 ? 1f : 0f;
		}
	}
	private static bool IsBGM(AudioLabel label)
	{
		if (label == AudioLabel.BgmTitle || label == AudioLabel.BgmGameRed
			|| label == AudioLabel.BgmGameBlue
			|| label == AudioLabel.BgmGameGreen
			|| label == AudioLabel.BgmGameYellow
			|| label == AudioLabel.BgmLady) {
			return true;
		}
		return false;
	}
	private static bool ResetVolume(AudioLabel label)
	{
		return m_Player.Volume(m_Labels[(int)label],
			IsBGM(label) ? bgmVolume : seVolume);
	}
	public static void Ready()
	{
		var ins = SingletonBehaviour<Control>.instance;
		m_Player = HierarchyService.FindObject<AudioPlayer>(
			ins.gameObject, "/Audio");
		if (m_Player != null) {
			m_Labels = m_Player.labels;
		}
	}
	public static bool Play(AudioLabel label)
	{
		return Play(label, AudioPlay.None);
	}
	public static bool Play(AudioLabel label, AudioPlay mode)
	{
		if (m_Player != null && label != AudioLabel.None) {
			ResetVolume(label);
			return m_Player.Play(m_Labels[(int)label], mode);
		}
		return false;
	}
	public static bool Play(AudioLabel label,
			AudioPlay mode, bool oneshot)
	{
		if (m_Player != null && label != AudioLabel.None) {
			ResetVolume(label);
			return m_Player.Play(m_Labels[(int)label], mode, oneshot);
		}
		return false;
	}
	public static bool Stop(AudioLabel label)
	{
		return Stop(label, 0f);
	}
	public static bool Stop(AudioLabel label, float fadeout)
	{
		if (m_Player != null && label != AudioLabel.None) {
			return m_Player.Stop(m_Labels[(int)label], fadeout);
		}
		return false;
	}
	public static bool Pause(bool pause)
	{
		if (m_Player != null) {
			m_Player.Pause(pause);
			return true;
		}
		return false;
	}
	/// <summary>
	/// The requested level is scaled by the on/off setting: 0.5 with BGM on gives 0.5, and with BGM
	/// off gives 0.
	/// </summary>
	public static void Volume(AudioLabel label, float volume)
	{
		if (m_Player != null && label != AudioLabel.None) {
			var settingVolume = IsBGM(label) ? bgmVolume : seVolume;
			m_Player.Volume(m_Labels[(int)label], settingVolume * volume);
		}
	}
	public static bool IsPlaying(AudioLabel label)
	{
		if (m_Player != null && label != AudioLabel.None) {
			return m_Player.IsPlaying(m_Labels[(int)label]);
		}
		return false;
	}
	public static float GetPlaying(AudioLabel label)
	{
		if (m_Player != null && label != AudioLabel.None) {
			return m_Player.GetTime(m_Labels[(int)label]);
		}
		return -1f;
	}
}
