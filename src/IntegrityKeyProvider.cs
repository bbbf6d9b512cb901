using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

#pragma warning disable

/* Derives a 64-bit key from the assembly identity and the metadata tokens of its own types,
 * and caches it in TEA-encrypted form. */
internal static class IntegrityKeyProvider
{
	/* Key of four 32-bit integers */
	private sealed class TeaCipher
	{
		private const int KeyPlaceholder0 = 0x11111111;
		private const int KeyPlaceholder1 = 0x22222222;
		private const int KeyPlaceholder2 = 0x33333333;
		private const int KeyPlaceholder3 = 0x44444444;

		private int low;
		private int high;

		internal TeaCipher()
		{
			// Storing an encrypted 0 makes Decrypt return 0 until a key is stored, which
			// ComputeLicenseKey reads as "not yet computed".
			this.Encrypt(0L);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal long Decrypt()
		{
			if (Assembly.GetCallingAssembly() != typeof(IntegrityKeyProvider.TeaCipher).Assembly)
				return 2918384L;
			if (!IntegrityKeyProvider.IsCallerTrusted())
				return 2918384L;

			int[] key = new int[4];
			key[0] = KeyPlaceholder0;
			key[1] = KeyPlaceholder1;
			key[2] = KeyPlaceholder2;
			key[3] = KeyPlaceholder3;

			int v0 = this.low;
			int v1 = this.high;
			int delta = -1640531527;
			// Start value is 32 * delta wrapped to 32 bits (32 * 0x9E3779B9 = 0xC6EF3720 =
			// -957401312), the sum Encrypt ends with. Decrypt only inverts Encrypt while both use
			// 32 rounds.
			int sum = -957401312;
			int round;

			for (round = 0; round != 32; round++)
			{
				// Because + binds tighter than ^, this is (shifts + v0) ^ (sum + key). The steps
				// undo Encrypt's in reverse order, so any change here must be mirrored there.
				v1 -= ((v0 << 4) ^ (v0 >> 5)) + v0 ^ (sum + key[(sum >> 11) & 3]);
				sum -= delta;
				v0 -= ((v1 << 4) ^ (v1 >> 5)) + v1 ^ (sum + key[sum & 3]);
			}

			// The key words are cleared after use.
			for (int index = 0; index != 4; index++)
				key[index] = 0;

			/* Combine the two decrypted integers into a long and return it */
			ulong result = (ulong)v1 << 32;
			// The uint cast keeps v0 from sign-extending. For example, v0 = -1 fills only the low
			// 32 bits, not all 64.
			result |= (uint)v0;
			return (long)result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Encrypt(long value)
		{
			if (Assembly.GetCallingAssembly() != typeof(IntegrityKeyProvider.TeaCipher).Assembly)
				return;
			if (!IntegrityKeyProvider.IsCallerTrusted())
				return;

			int[] key = new int[4];
			key[0] = KeyPlaceholder0;
			key[1] = KeyPlaceholder1;
			key[2] = KeyPlaceholder2;
			key[3] = KeyPlaceholder3;

			int delta = -1640531527;
			int v0 = (int)value;
			// The low half goes to v0 and the high half to v1. Decrypt rebuilds the long with v1
			// on top.
			int v1 = (int)(value >> 32);
			int sum = 0;

			for (int round = 0; round != 32; round++)
			{
				v0 += ((v1 << 4) ^ (v1 >> 5)) + v1 ^ (sum + key[sum & 3]);
				sum += delta;
				v1 += ((v0 << 4) ^ (v0 >> 5)) + v0 ^ (sum + key[(sum >> 11) & 3]);
			}

			for (int index = 0; index != 4; index++)
				key[index] = 0;

			/* Store the encrypted integers */
			this.low = v0;
			this.high = v1;
		}
	}

	private static IntegrityKeyProvider.TeaCipher keyCache = new IntegrityKeyProvider.TeaCipher();


	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static long ComputeLicenseKey()
	{
		if (Assembly.GetCallingAssembly() != typeof(IntegrityKeyProvider).Assembly || !IntegrityKeyProvider.IsCallerTrusted())
			return 0L;

		long ahb;
		// The lock ensures only one thread computes and stores the key.
		lock (IntegrityKeyProvider.keyCache)
		{
			//--- If the key has already been calculated then return it
			ahb = IntegrityKeyProvider.keyCache.Decrypt();
			// A key that works out to 0 cannot be told apart from the empty cache, so it is
			// recomputed on every call.
			if (ahb == 0L)
			{
				Assembly ahp = Assembly.GetExecutingAssembly();

				#region Get Protected Assembly Data
				List<byte> list = new List<byte>();

				#region Add the assembly name (and its associated public key token)
				AssemblyName assemblyName;
				try { assemblyName = ahp.GetName(); }
				catch { assemblyName = new AssemblyName(ahp.FullName); }

				byte[] publicKeyToken = assemblyName.GetPublicKeyToken();
				// An empty token is treated like a missing one, so an unsigned assembly hashes
				// only its name and the two seeds.
				if (publicKeyToken != null && publicKeyToken.Length == 0)
					publicKeyToken = null;

				/* Add the assembly public key token to the list of data to hash */
				if (publicKeyToken != null)
					list.AddRange(publicKeyToken);
				/* Append the assembly name to the list of raw data */
				list.AddRange(Encoding.Unicode.GetBytes(assemblyName.Name));
				#endregion

				#region Add the class token and the derived seed to the list of data to hash
				// The eight bytes of the two values are interleaved in this fixed order.
				// Reordering them changes every key.
				int classToken = GetMetadataToken(typeof(IntegrityKeyProvider)), saltSeed = IntegrityKeyProvider.SaltSeed.DeriveSaltSeed();
				list.Add((byte)(classToken >> 24));
				list.Add((byte)(saltSeed >> 16));
				list.Add((byte)(classToken >> 8));
				list.Add((byte)saltSeed);
				list.Add((byte)(classToken >> 16));
				list.Add((byte)(saltSeed >> 8));
				list.Add((byte)classToken);
				list.Add((byte)(saltSeed >> 24));
				#endregion
				#endregion

				#region Hashing
				/* Mix the collected bytes into a 64-bit value, clearing them as they are used */
				int count = list.Count;
				ulong hash;
				// Shifts and adds wrap modulo 2^64. For a single byte b the loop gives h = b + (b
				// << 20), then h ^= h >> 12.
				unchecked
				{
					hash = 0UL;

					for (int index = 0; index != count; index++)
					{
						hash += list[index];
						hash += hash << 20;
						hash ^= hash >> 12;
						// Each byte is cleared once it has been mixed in.
						list[index] = (byte)0;
					}
					hash += hash << 6;
					hash ^= hash >> 22;
					hash += hash << 30;

					ahb = (long)hash;
				}
				#endregion

				/* Apply the fixed mask */
				ahb ^= 910132150918556660L;

				/* Store the cached key value */
				IntegrityKeyProvider.keyCache.Encrypt(ahb);
			}
		}

		/* Return the calculated value */
		return ahb;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool IsCallerTrusted()
	{
		if (!IntegrityKeyProvider.IsCalledFromOwnAssembly())
			return false;

		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool IsCalledFromOwnAssembly()
	{
		// Frame 0 is this method, 1 is IsCallerTrusted, 2 is the guarded method and 3 is that
		// method's caller. The NoInlining attributes keep this frame count fixed, so removing one
		// shifts which method is checked.
		StackTrace stackTrace = new StackTrace();

		/* Get the frame three levels up the stack */
		StackFrame stackFrame = stackTrace.GetFrame(3);
		// A stack too shallow to have frame 3 gives null and counts as not called from this
		// assembly.
		MethodBase methodBase = ((stackFrame == null) ? null : stackFrame.GetMethod());
		Type declaringType = ((methodBase == null) ? null : methodBase.DeclaringType);

		/* The calling method was invoked using reflection */
		if (declaringType == typeof(RuntimeMethodHandle))
			return false;
		/* The caller has no declaring type and cannot be verified */
		if (declaringType == null)
			return false;
		/* The caller is not in this assembly */
		if (declaringType.Assembly != typeof(IntegrityKeyProvider).Assembly)
			return false;

		return true;
	}

	private static int GetMetadataToken(Type type)
	{
		return type.MetadataToken;
	}

	/// <summary>
	/// The seed classes feed their own metadata tokens into the mix, so adding, removing or
	/// reordering these types can change the key. The calls end at DeriveHashSeed, which uses only
	/// tokens, so there is no recursion cycle.
	/// </summary>
	private sealed class TokenSeed
	{
		public TokenSeed() { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int DeriveTokenSeed()
		{
			return IntegrityKeyProvider.TokenMixer.MixKeys(IntegrityKeyProvider.GetMetadataToken(typeof(KeySeed)), IntegrityKeyProvider.GetMetadataToken(typeof(HashSeed)) ^ IntegrityKeyProvider.TokenMixer.MixSeeds(IntegrityKeyProvider.GetMetadataToken(typeof(TokenSeed)), IntegrityKeyProvider.TokenMixer.MixPair(IntegrityKeyProvider.GetMetadataToken(typeof(MaskSeed)), IntegrityKeyProvider.HashSeed.DeriveHashSeed())));
		}
	}
	private sealed class NameSeed
	{
		public NameSeed() { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int DeriveNameSeed()
		{
			return IntegrityKeyProvider.TokenMixer.MixSeeds(IntegrityKeyProvider.TokenMixer.MixSeeds(IntegrityKeyProvider.KeySeed.DeriveKeySeed(), IntegrityKeyProvider.TokenMixer.MixKeys(IntegrityKeyProvider.GetMetadataToken(typeof(NameSeed)), IntegrityKeyProvider.TokenSeed.DeriveTokenSeed())), IntegrityKeyProvider.GetMetadataToken(typeof(MaskSeed)));
		}
	}
	private sealed class SaltSeed
	{
		public SaltSeed() { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int DeriveSaltSeed()
		{
			return IntegrityKeyProvider.TokenMixer.MixPair(IntegrityKeyProvider.TokenMixer.MixSeeds(IntegrityKeyProvider.GetMetadataToken(typeof(TokenSeed)), IntegrityKeyProvider.TokenMixer.MixPair(IntegrityKeyProvider.GetMetadataToken(typeof(SaltSeed)), IntegrityKeyProvider.GetMetadataToken(typeof(NameSeed)))), IntegrityKeyProvider.MaskSeed.DeriveMaskSeed());
		}
	}
	private sealed class HashSeed
	{
		public HashSeed() { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int DeriveHashSeed()
		{
			return IntegrityKeyProvider.TokenMixer.MixPair(IntegrityKeyProvider.GetMetadataToken(typeof(HashSeed)), IntegrityKeyProvider.TokenMixer.MixKeys(IntegrityKeyProvider.GetMetadataToken(typeof(SaltSeed)), IntegrityKeyProvider.TokenMixer.MixSeeds(IntegrityKeyProvider.GetMetadataToken(typeof(TokenSeed)), IntegrityKeyProvider.TokenMixer.MixPair(IntegrityKeyProvider.GetMetadataToken(typeof(KeySeed)), IntegrityKeyProvider.TokenMixer.MixKeys(IntegrityKeyProvider.GetMetadataToken(typeof(NameSeed)), IntegrityKeyProvider.GetMetadataToken(typeof(MaskSeed)))))));
		}
	}
	private sealed class KeySeed
	{
		public KeySeed() { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int DeriveKeySeed()
		{
			return unchecked(IntegrityKeyProvider.TokenMixer.MixPair(IntegrityKeyProvider.TokenMixer.MixKeys(IntegrityKeyProvider.TokenSeed.DeriveTokenSeed() ^ 527758446, IntegrityKeyProvider.GetMetadataToken(typeof(HashSeed))), IntegrityKeyProvider.TokenMixer.MixSeeds(IntegrityKeyProvider.GetMetadataToken(typeof(SaltSeed)) ^ IntegrityKeyProvider.GetMetadataToken(typeof(MaskSeed)), 677419878)));
		}
	}
	private sealed class MaskSeed
	{
		public MaskSeed() { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int DeriveMaskSeed()
		{
			return IntegrityKeyProvider.TokenMixer.MixKeys(IntegrityKeyProvider.GetMetadataToken(typeof(MaskSeed)), IntegrityKeyProvider.TokenMixer.MixPair(IntegrityKeyProvider.TokenMixer.MixSeeds(IntegrityKeyProvider.GetMetadataToken(typeof(NameSeed)), IntegrityKeyProvider.GetMetadataToken(typeof(SaltSeed))), IntegrityKeyProvider.TokenMixer.MixPair(IntegrityKeyProvider.GetMetadataToken(typeof(KeySeed)) ^ -1950090080, IntegrityKeyProvider.NameSeed.DeriveNameSeed())));
		}
	}
	private static class TokenMixer
	{
		internal static int MixKeys(int first, int second)
		{
			return first ^ (second + 387961147);
		}
		internal static int MixSeeds(int first, int second)
		{
			// This reads as (first - 1793474955) ^ (second + 100296365), because - binds tighter
			// than ^.
			return first - 1793474955 ^ (second + 100296365);
		}
		internal static int MixPair(int first, int second)
		{
			return first ^ ((second - 679986172) ^ (first - second));
		}
	}
}

#pragma warning restore
