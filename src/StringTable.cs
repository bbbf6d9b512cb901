using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static partial class StringTable
{
    private static int decodeKey;

    private static byte[] publicKeyToken;

    private static StringTable.RuntimeFlags callerFlags;

    private static StringTable.StringCache cache;

    private static int callerSeed;

    private static StringTable.ResourceReader reader;

    private static short fixedKeyLength;

    private static int tamperState;

    private static byte[] sharedKey;

    /// <summary>
    /// Runs when the first member of this class is touched. It looks at the method that triggered
    /// initialisation, records its kind in callerFlags and folds a matching value into callerSeed,
    /// which the first lookup turns into the decode key.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static StringTable()
    {
        int seed = -485837967;
        int mask = seed + 441790311;
        StringTable.cache = new StringTable.StringCache(seed ^ 508908089 ^ mask);
        int depth = 1;
        StackTrace stackTrace = new StackTrace(depth, false);
        depth--;
        StackFrame frame = stackTrace.GetFrame(depth);
        int value = -~-~~-(-~~(-2030219994 - seed - mask)) ^ -~~-~-(-~~-~((seed ^ 216992819) + mask));
        MethodBase method = (frame != null) ? frame.GetMethod() : null;
        if (frame != null)
        {
            value ^= -~-~-~~-~(seed + 127610728 - mask);
        }
        Type type = (method != null) ? method.DeclaringType : null;
        if (type == typeof(RuntimeMethodHandle))
        {
            value ^= (seed ^ 508908174 ^ mask) + depth;
            StringTable.callerFlags |= StringTable.RuntimeFlags.ReflectionCaller;
        }
        else if (type == null)
        {
            StringTable.callerFlags |= StringTable.RuntimeFlags.NoCaller;
            value ^= -~~-~-~-(-~~(-529922671 - seed - mask));
        }
        else if (type.Assembly != typeof(StringTable).Assembly)
        {
            value ^= seed + -211100480 ^ mask;
            StringTable.callerFlags = StringTable.RuntimeFlags.ForeignCaller | StringTable.callerFlags;
        }
        else
        {
            value ^= ~-(-~~-(-~-~~((seed ^ -510325707) + mask))) - depth;
            StringTable.callerFlags = StringTable.RuntimeFlags.OwnCaller | StringTable.callerFlags;
        }
        StringTable.callerSeed = value + StringTable.callerSeed;
    }

    /// <summary>
    /// Expands back-reference compressed data into destination until it is full. Each flag byte
    /// governs the next eight items, lowest bit first; a set bit means a two-byte back-reference
    /// and a clear bit means one literal byte.
    /// </summary>
    private static void Decompress(byte[] source, int position, byte[] destination)
    {
        int written = 0;
        int flags = 0;
        // Starting at 128 makes the first shift reach 256, so a flag byte is read before the first
        // item.
        int bit = 128;
        int length = destination.Length;
        while (written < length)
        {
            if ((bit <<= 1) == 256)
            {
                bit = 1;
                flags = (int)source[position++];
            }
            if ((flags & bit) != 0)
            {
                // Top six bits give the copy length plus 3 (3..66); the low ten bits of the pair
                // give the distance back (0..1023). Bytes 0x0C 0x05 copy 6 bytes from 5 back.
                int count = (int)(source[position] >> 2) + 3;
                int distance = ((int)source[position] << 8 | (int)source[position + 1]) & 1023;
                position += 2;
                int from = written - distance;
                // A reference before the start of the output ends decoding, leaving the rest of
                // destination zero.
                if (from < 0)
                {
                    return;
                }
                // Copying one byte at a time lets a reference overlap its own output, so a
                // distance of 1 repeats the last byte.
                while (--count >= 0 && written < length)
                {
                    destination[written++] = destination[from++];
                }
            }
            else
            {
                destination[written++] = source[position++];
            }
        }
    }

    /// <summary>
    /// Returns the text stored under id in the embedded resource, caching and interning it unless
    /// the entry says not to. The lock serialises reader position and the shared key fields, which
    /// every miss changes.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string LookupString(int id)
    {
        int seed = -339772687;
        int mask = -286221701 ^ seed;
        lock (StringTable.cache)
        {
            int key;
            byte[] entryKey;
            int header;
            // Repeats when an entry's header marks it as a redirect to another id; the cache is
            // checked again for the new id.
            while (true)
            {
                string cached = StringTable.cache.GetValue(id);
                if (cached != null)
                {
                    return cached;
                }
                // The resource is opened and the key derived only on the first miss, or again
                // after the reader has been released below.
                if (StringTable.reader == null)
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    StringTable.tamperState |= -427283223 - seed + mask;
                    StringBuilder resourceName = new StringBuilder();
                    int pair = 966296995 + seed - mask;
                    resourceName.Append((char)(pair >> 16)).Append((char)pair);
                    pair = -822887810 ^ seed ^ mask;
                    resourceName.Append((char)(pair >> 16)).Append((char)pair);
                    pair = 286292864 - seed - mask;
                    resourceName.Append((char)pair).Append((char)(pair >> 16));
                    pair = 965690769 + seed ^ mask;
                    resourceName.Append((char)pair).Append((char)(pair >> 16));
                    pair = 286292860 - seed - mask;
                    resourceName.Append((char)pair).Append((char)(pair >> 16));
                    pair = 787727504 + seed + mask;
                    resourceName.Append((char)pair).Append((char)(pair >> 16));
                    Stream manifestResourceStream = assembly.GetManifestResourceStream(resourceName.ToString());
                    int depth = 1;
                    StackTrace stackTrace = new StackTrace(depth, false);
                    StringTable.tamperState ^= -250645315 - seed ^ mask | depth;
                    depth--;
                    StackFrame stackFrame = stackTrace.GetFrame(depth);
                    MethodBase methodBase = (stackFrame != null) ? stackFrame.GetMethod() : null;
                    StringTable.tamperState ^= depth + (250651909 + seed + mask);
                    Type type = (methodBase != null) ? methodBase.DeclaringType : null;
                    if (stackFrame == null)
                    {
                        StringTable.tamperState ^= seed ^ -286014776 ^ mask;
                    }
                    bool suspicious = type == typeof(RuntimeMethodHandle);
                    StringTable.tamperState ^= -250651621 - seed - mask;
                    if (!suspicious)
                    {
                        suspicious = (type == null);
                        if (suspicious)
                        {
                            StringTable.tamperState ^= (285999864 ^ seed) + mask;
                        }
                    }
                    if (suspicious == (stackTrace != null))
                    {
                        StringTable.tamperState = 32 ^ StringTable.tamperState;
                    }
                    StringTable.tamperState ^= 428900095 + seed - mask | 1 + depth;
                    StringTable.reader = new StringTable.ResourceReader(manifestResourceStream);
                    // A nonzero length means one key shared by all entries; zero means the next
                    // value gives a fixed per-entry key length, where -1 means each entry stores
                    // its own.
                    short keyLength = (short)(StringTable.reader.ReadInt16() ^ (short)(-~~-(-~-~-~~(286211313 ^ seed ^ mask))));
                    if (keyLength == 0)
                    {
                        StringTable.fixedKeyLength = (short)(StringTable.reader.ReadInt16() ^ (short)(-~-~~-~-(-~~(-250652846 - seed - mask))));
                    }
                    else
                    {
                        StringTable.sharedKey = StringTable.reader.ReadBytes((int)keyLength);
                    }
                    AssemblyName assemblyName;
                    try
                    {
                        assemblyName = assembly.GetName();
                    }
                    catch
                    {
                        assemblyName = new AssemblyName(assembly.FullName);
                    }
                    StringTable.publicKeyToken = assemblyName.GetPublicKeyToken();
                    // An empty token is treated like no token, so unsigned and
                    // signed-without-token assemblies take the same branch at the token mixing
                    // step.
                    if (StringTable.publicKeyToken != null && StringTable.publicKeyToken.Length == 0)
                    {
                        StringTable.publicKeyToken = null;
                    }
                    key = StringTable.callerSeed;
                    key ^= seed ^ -501724365 ^ mask;
                    // The seed is consumed once; a later reinitialisation starts from zero.
                    StringTable.callerSeed = 0;
                    long integrityKey = IntegrityKeyProvider.ComputeLicenseKey();
                    key ^= (int)integrityKey;
                    key ^= seed + 783059455 - mask;
                    key ^= (-1258894599 ^ seed) + mask;
                    key ^= seed + 429608651 - mask + ~-(-~~-~-~(-428893902 - seed | mask));
                    key ^= -~-~-~~-~(seed + -1888132939 - mask);
                    StringTable.decodeKey = key;
                    StringTable.tamperState = StringTable.tamperState & (-160458007 - seed ^ mask) ^ 428900381 + seed - mask;
                    if (((int)StringTable.callerFlags & -~~-(-~-~-~~(286221705 ^ seed ^ mask))) == 0)
                    {
                        StringTable.tamperState = 250695743 + seed + mask;
                    }
                }
                else
                {
                    key = StringTable.decodeKey;
                }
                // In this state a fixed three-character string is returned and nothing is read.
                if (StringTable.tamperState == -250607819 - seed - mask)
                {
                    char[] marker = new char[3];
                    marker[0] = (char)(seed ^ -286221789 ^ mask);
                    marker[1] = '0';
                    marker[2] = (char)(-428893505 - seed + mask);
                    return new string(marker);
                }
                int position = id ^ (seed ^ -115152067) - mask ^ key;
                position ^= -225859755 - seed + mask;
                StringTable.reader.GetBaseStream().Position = (long)position;
                if (StringTable.sharedKey != null)
                {
                    entryKey = StringTable.sharedKey;
                }
                else
                {
                    short entryKeyLength;
                    if (StringTable.fixedKeyLength == -1)
                    {
                        entryKeyLength = (short)(StringTable.reader.ReadInt16() ^ (seed ^ -286207707) - mask ^ position);
                    }
                    else
                    {
                        entryKeyLength = StringTable.fixedKeyLength;
                    }
                    if (entryKeyLength == 0)
                    {
                        entryKey = null;
                    }
                    else
                    {
                        entryKey = StringTable.reader.ReadBytes((int)entryKeyLength);
                        for (int i = 0; i != entryKey.Length; i++)
                        {
                            // Stored entry keys are unmasked with the decode key's bytes in turn,
                            // lowest first: byte 5 uses bits 8..15.
                            entryKey[i] ^= (byte)(StringTable.decodeKey >> ((i & 3) << 3));
                        }
                    }
                }
                // The unmasked header carries the payload length in its low bits and the
                // compressed, uncached and narrow flags in higher bits, unless it equals the
                // redirect marker.
                header = StringTable.reader.ReadInt32() ^ position ^ ~-~-(-~~-~(444036182 - seed + mask)) ^ key;
                if (header != (seed + 250651779 | mask))
                {
                    break;
                }
                byte[] redirect = StringTable.reader.ReadBytes(4);
                id = -1301823371 - seed + mask ^ key;
                // The four redirect bytes form the next id in the order 1, 0, 3, 2 from most to
                // least significant, then combined with the negated mask.
                id = ((int)redirect[2] | (int)redirect[3] << 16 | (int)redirect[0] << 8 | (int)redirect[1] << 24) ^ -id;
            }
            bool compressed = (header & 1896831867 - seed - mask) != 0;
            bool uncached = (header & (seed ^ -787520121) + mask) != 0;
            bool narrow = (header & (-823092613 ^ seed ^ mask)) != 0;
            header &= seed + 519087236 | mask;
            byte[] decoded = ByteStreamDecoder.Decode(entryKey, StringTable.reader.ReadBytes(header));
            if ((StringTable.publicKeyToken != null) != (StringTable.tamperState != -249043967 - seed - mask))
            {
                for (int k = 0; k < header; k++)
                {
                    // Each byte of the 8-byte token is rotated left by 3 before mixing, so 0x81
                    // becomes 0x0C.
                    byte b = StringTable.publicKeyToken[k & 7];
                    b = (byte)(b << 3 | (int)(b >> 5));
                    decoded[k] = (byte)(decoded[k] ^ b);
                }
            }
            int check = StringTable.tamperState - 12;
            byte[] bytes;
            int length;
            if (!compressed)
            {
                bytes = decoded;
                length = header;
            }
            else
            {
                // A compressed payload starts with its expanded length in the same shuffled order:
                // bytes 00 00 34 12 give 0x1234, 4660.
                length = (int)decoded[2] | (int)decoded[0] << 16 | (int)decoded[3] << 8 | (int)decoded[1] << 24;
                bytes = new byte[length];
                StringTable.Decompress(decoded, 4, bytes);
            }
            string text;
            // Narrow text stores one byte per character; otherwise the bytes are UTF-16
            // little-endian.
            if (narrow && check == seed + 252259583 + mask)
            {
                char[] chars = new char[length];
                for (int l = 0; l < length; l++)
                {
                    chars[l] = (char)bytes[l];
                }
                text = new string(chars);
            }
            else
            {
                text = Encoding.Unicode.GetString(bytes, 0, bytes.Length);
            }
            check += (seed ^ -286221320) - mask + (3 & check) << 5;
            // On a check mismatch the text is replaced by a number formatted with a one-character
            // format string.
            if (check != 252263711 + seed + mask)
            {
                int fallback = header + id ^ (seed ^ -285290493 ^ mask) ^ check & -428892300 - seed + mask;
                StringBuilder format = new StringBuilder();
                int formatChar = seed + 428893665 ^ mask;
                format.Append((char)(byte)formatChar);
                text = fallback.ToString(format.ToString());
            }
            if (!uncached)
            {
                text = string.Intern(text);
                StringTable.cache.SetValue(id, text);
                // Once the cache holds this many strings the stream and key material are released;
                // a later miss reopens them.
                if (StringTable.cache.Count() == -250650869 - seed - mask)
                {
                    StringTable.reader.Close();
                    StringTable.reader = null;
                    StringTable.publicKeyToken = null;
                    StringTable.sharedKey = null;
                }
            }
            return text;
        }
    }

    /// <summary>
    /// Little-endian reader over the resource stream with a reusable four-byte buffer.
    /// </summary>
    private sealed class ResourceReader
    {
        private Stream stream;

        private byte[] buffer;

        public ResourceReader(Stream stream)
        {
            this.stream = stream;
            this.buffer = new byte[4];
        }

        public Stream GetBaseStream()
        {
            return this.stream;
        }

        public short ReadInt16()
        {
            this.FillBuffer(2);
            return (short)((int)this.buffer[0] | (int)this.buffer[1] << 8);
        }

        public int ReadInt32()
        {
            this.FillBuffer(4);
            return (int)this.buffer[0] | (int)this.buffer[1] << 8 | (int)this.buffer[2] << 16 | (int)this.buffer[3] << 24;
        }

        private void ThrowEndOfStream()
        {
            throw new EndOfStreamException();
        }

        /// <summary>
        /// Throws EndOfStreamException if the stream ends before count bytes arrive, unlike
        /// ReadBytes.
        /// </summary>
        private void FillBuffer(int count)
        {
            int offset = 0;
            int read = 0;
            if (count == 1)
            {
                read = this.stream.ReadByte();
                if (read == -1)
                {
                    this.ThrowEndOfStream();
                }
                this.buffer[0] = (byte)read;
                return;
            }
            do
            {
                read = this.stream.Read(this.buffer, offset, count - offset);
                if (read == 0)
                {
                    this.ThrowEndOfStream();
                }
                offset += read;
            }
            while (offset < count);
        }

        public void Close()
        {
            Stream stream = this.stream;
            this.stream = null;
            if (stream != null)
            {
                stream.Close();
            }
            this.buffer = null;
        }

        /// <summary>
        /// At end of stream this returns a shorter array instead of throwing; a negative count
        /// throws.
        /// </summary>
        public byte[] ReadBytes(int count)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            byte[] array = new byte[count];
            int total = 0;
            do
            {
                int read = this.stream.Read(array, total, count);
                if (read == 0)
                {
                    break;
                }
                total += read;
                count -= read;
            }
            while (count > 0);
            if (total != array.Length)
            {
                byte[] trimmed = new byte[total];
                Buffer.BlockCopy(array, 0, trimmed, 0, total);
                array = trimmed;
            }
            return array;
        }
    }

    /// <summary>
    /// Open-addressing map from int to string with linear probing. The table length stays a power
    /// of two, so a key's home slot is key &amp; (length - 1).
    /// </summary>
    internal sealed class StringCache
    {
        private StringTable.StringCache.CacheEntry[] entries;

        private int count;

        public StringCache()
        {
            this.entries = new StringTable.StringCache.CacheEntry[16];
        }

        /// <summary>
        /// Size is the smallest power of two of at least twice capacity, and at least 16: capacity
        /// 20 gives 64. If doubling overflows, 16 is used.
        /// </summary>
        public StringCache(int capacity)
        {
            int size = 16;
            capacity <<= 1;
            while (size < capacity && size > 0)
            {
                size <<= 1;
            }
            if (size < 0)
            {
                size = 16;
            }
            this.entries = new StringTable.StringCache.CacheEntry[size];
        }

        public int Count()
        {
            return this.count;
        }

        /// <summary>
        /// Reinserts every entry into a table twice as long and recounts. If the new length would
        /// overflow, the table stays as it is.
        /// </summary>
        private void Grow()
        {
            StringTable.StringCache.CacheEntry[] array = this.entries;
            int length = array.Length;
            int newLength = length * 2;
            if (newLength <= 0)
            {
                return;
            }
            StringTable.StringCache.CacheEntry[] array2 = new StringTable.StringCache.CacheEntry[newLength];
            int newCount = 0;
            for (int i = 0; i < length; i++)
            {
                string value = array[i].Value;
                if (value != null)
                {
                    int key = array[i].Key;
                    int slot = key & newLength - 1;
                    while (true)
                    {
                        if (array2[slot].Value == null)
                        {
                            array2[slot].Value = value;
                            array2[slot].Key = key;
                            newCount++;
                            break;
                        }
                        slot++;
                        if (slot >= newLength)
                        {
                            slot = 0;
                        }
                    }
                }
            }
            this.entries = array2;
            this.count = newCount;
        }

        /// <summary>
        /// Stops at the matching key or the first empty slot. SetValue keeps at least half the
        /// slots empty, so the scan always ends.
        /// </summary>
        public string GetValue(int key)
        {
            StringTable.StringCache.CacheEntry[] array = this.entries;
            int length = array.Length;
            int slot = key & length - 1;
            string result = null;
            while (true)
            {
                if (array[slot].Key == key)
                {
                    result = array[slot].Value;
                    break;
                }
                if (array[slot].Value == null)
                {
                    break;
                }
                slot++;
                if (slot >= length)
                {
                    slot = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Overwrites the value of an existing key. A new key grows the table once more than half
        /// the slots are used.
        /// </summary>
        public void SetValue(int key, string value)
        {
            StringTable.StringCache.CacheEntry[] array = this.entries;
            int length = array.Length;
            int limit = length >> 1;
            int slot = key & length - 1;
            while (true)
            {
                int existingKey = array[slot].Key;
                bool empty = array[slot].Value == null;
                if (existingKey == key || empty)
                {
                    array[slot].Value = value;
                    if (empty)
                    {
                        array[slot].Key = key;
                        this.count++;
                        if (this.count > limit)
                        {
                            this.Grow();
                        }
                    }
                    return;
                }
                slot++;
                if (slot >= length)
                {
                    slot = 0;
                }
            }
        }

        internal struct CacheEntry
        {
            public int Key;

            public string Value;
        }
    }
}
