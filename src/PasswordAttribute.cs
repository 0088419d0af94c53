/*
 * PropertyAttribute holding password-field settings: length bounds and masking. The defaults allow
 * 0 to int.MaxValue characters masked with '*'. The overloads set the bounds and the mask switch
 * but never the mask character.
 */
using UnityEngine;

public class PasswordAttribute : PropertyAttribute
{
    public int minLength = 0;
    public char mask = '*';
    public bool useMask = true;
    public int maxLength = int.MaxValue;
    public PasswordAttribute()
    {
    }
    public PasswordAttribute(int minLength, int maxLength)
    {
        this.minLength = minLength;
        this.maxLength = maxLength;
    }
    public PasswordAttribute(int minLength, bool useMask)
    {
        this.useMask = useMask;
        this.minLength = minLength;
    }
    public PasswordAttribute(int minLength, int maxLength, bool useMask)
    {
        this.useMask = useMask;
        this.minLength = minLength;
        this.maxLength = maxLength;
    }
}
