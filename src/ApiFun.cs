using System;

public static class ApiFun
{
    public static byte[] Base64ToBytes(this string value)
    {
        // White space around and inside the text (Tiled indents the data) is skipped.
        return Convert.FromBase64String(value);
    }

    public static T ToEnum<T>(this string value)
    {
        return (T)Enum.Parse(typeof(T), value, true);
    }
}
