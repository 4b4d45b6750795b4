public static class HdSwizzle
{
    public static void encode(byte[] buffer, int length)
    {
        for (int i = 0; i < length; ++i)
        {
            byte value = buffer[i];
            buffer[i] = sEncodeData[(int)value];
        }
    }

    public static void decode(byte[] buffer, int length)
    {
        for (int i = 0; i < length; ++i)
        {
            byte value = buffer[i];
            buffer[i] = sDecodeData[(int)value];
        }
    }

    // Statics
    //
    private static byte[] sEncodeData = new byte[] { /* ENCODE_TABLE_PLACEHOLDER: 256 bytes */ };
    private static byte[] sDecodeData = new byte[] { /* DECODE_TABLE_PLACEHOLDER: 256 bytes, inverse of the encode table */ };
}
