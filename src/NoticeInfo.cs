/// <summary>
/// Holds three public integer fields, setting, mail and gacha, each starting at zero.
/// </summary>
public class NoticeInfo {
	public int setting = 0;
	public int mail = 0;
	public int gacha = 0;
}
