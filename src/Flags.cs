/// <summary>
/// Flags is struct that can return true or false based on the AND and OR methods you defined.
/// </summary>
public struct Flags
{
    /// <summary>
    /// default(Flags) is false, so starting from default only OR can make it true.
    /// </summary>
    private bool flag;
    public Flags(bool f)
    {
        flag = f;
    }

    public static implicit operator bool(Flags a)
    {
        return a.flag;
    }

    public static implicit operator Flags(bool a)
    {
        return new Flags(a);
    }

    /// <summary>
    /// Flags is a struct, so AND and OR change only this copy. Calling them on a copy returned by a
    /// property leaves the original unchanged.
    /// </summary>
    public void AND(bool f)
    {
        flag = flag && f;
    }

    public void OR(bool f)
    {
        flag = flag || f;
    }
}
