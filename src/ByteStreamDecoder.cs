internal static class ByteStreamDecoder
{
    /// <summary>
    /// Decodes data in place and returns the same array. Key needs at least three bytes. Each
    /// output byte depends on the previous input byte.
    /// </summary>
    public static byte[] Decode(byte[] key, byte[] data)
    {
        byte b = key[1];
        int length = data.Length;
        byte previous = (byte)(length + 11 ^ b + 7);
        uint state = (uint)((int)key[0] | (int)key[2] << 8) + (uint)((uint)previous << 3);
        ushort random = 0;
        for (int i = 0; i < length; i++)
        {
            if ((i & 1) == 0)
            {
                // Each step yields 16 bits, which mask two bytes, low byte first.
                state = state * 214013u + 2531011u;
                random = (ushort)(state >> 16);
            }
            byte mix = (byte)random;
            random = (ushort)(random >> 8);
            byte current = data[i];
            data[i] = (byte)(current ^ b ^ (byte)(previous + 3) ^ mix);
            previous = current;
        }
        return data;
    }
}
