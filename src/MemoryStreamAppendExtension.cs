/*
 * Writes one byte or a byte array at the MemoryStream's current Position, which is the end only if
 * Position has not been moved.
 */
using System.IO;

public static class MemoryStreamAppendExtension
{
    public static void Append(this MemoryStream stream, byte value)
    {
        stream.Append(new[] { value });
    }

    public static void Append(this MemoryStream stream, byte[] values)
    {
        stream.Write(values, 0, values.Length);
    }
}
