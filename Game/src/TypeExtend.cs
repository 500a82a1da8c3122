using System;

/// <summary>
/// Conversions to int, as static calls and as extension methods.
/// </summary>
public static class TypeExtend
{
    public static int ToInt(TBlockColor color)
    {
        return (int)color;
    }

    public static int ToInt(this Enum value)
    {
        return Convert.ToInt32(value);
    }

    public static int ToInt(this string value)
    {
        return int.Parse(value);
    }
}
