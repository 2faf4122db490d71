/*
 * Builds an MD5-crypt string "$1$salt$hash". The salt is taken or made at random, an alternate
 * digest and an initial context are hashed, 1000 MD5 rounds then mix password, salt and digest,
 * and the final 16 bytes are written as 22 characters of the Itoa64 alphabet.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ClassLibrary
{
    /// <summary>
    /// MD5 crypt ("$1$salt$hash") of a password, the form the reader's Linux module keeps its passwords in
    /// </summary>
    public static class MD5SaltEncryptionClass
    {
        private const string Itoa64 = "./0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// Encrypts the password with the given salt (at most 8 characters are used), or with a new random salt
        /// </summary>
        public static string MD5SaltEncrypt(string password, string salt = null)
        {
            if (salt == null)
            {
                // Each random byte modulo 64 picks one salt character; 256 is a multiple of 64, so
                // each character is equally likely.
                var random = RandomNumberGenerator.GetBytes(8);
                var chars = new char[8];
                for (var i = 0; i < 8; i++)
                    chars[i] = Itoa64[random[i] % 64];
                salt = new string(chars);
            }
            else if (salt.Length > 8)
                salt = salt.Substring(0, 8);

            var pw = Encoding.UTF8.GetBytes(password);
            var s = Encoding.UTF8.GetBytes(salt);
            var magic = Encoding.ASCII.GetBytes("$1$");

            var alternate = MD5.HashData(Concat(pw, s, pw));

            var context = Concat(pw, magic, s);
            // Appends the alternate digest once per 16 bytes of password, the last time only the
            // remaining bytes; for example, a 20-byte password adds 16 and then 4 bytes.
            for (var length = pw.Length; length > 0; length -= 16)
                context = Concat(context, alternate.AsSpan(0, Math.Min(16, length)).ToArray());
            // Walks the bits of the password length from the lowest up: a set bit appends a zero
            // byte, a clear bit the password's first byte. For example, length 5 (binary 101)
            // appends zero, first byte, zero.
            for (var length = pw.Length; length > 0; length >>= 1)
                context = Concat(context, (length & 1) != 0 ? new byte[1] : new[] { pw.Length > 0 ? pw[0] : (byte)0 });

            var final = MD5.HashData(context);

            // On odd rounds the input starts with the password, otherwise with the digest. It adds
            // the salt unless i is a multiple of 3, the password unless i is a multiple of 7, and
            // ends with the other of digest and password.
            for (var i = 0; i < 1000; i++)
            {
                var round = (i & 1) != 0 ? pw : final;
                if (i % 3 != 0) round = Concat(round, s);
                if (i % 7 != 0) round = Concat(round, pw);
                round = Concat(round, (i & 1) != 0 ? final : pw);
                final = MD5.HashData(round);
            }

            var result = new StringBuilder("$1$" + salt + "$");
            // Each group of three bytes forms a 24-bit value written as four characters, lowest 6
            // bits first. With byte 11 as two characters, this gives 5*4+2 = 22 characters
            // covering all 16 bytes.
            int[][] groups = { new[] { 0, 6, 12 }, new[] { 1, 7, 13 }, new[] { 2, 8, 14 }, new[] { 3, 9, 15 }, new[] { 4, 10, 5 } };
            foreach (var group in groups)
                To64(result, (final[group[0]] << 16) | (final[group[1]] << 8) | final[group[2]], 4);
            To64(result, final[11], 2);

            return result.ToString();
        }

        private static byte[] Concat(params byte[][] parts)
        {
            var length = 0;
            foreach (var part in parts)
                length += part.Length;

            var result = new byte[length];
            var offset = 0;
            foreach (var part in parts)
            {
                Buffer.BlockCopy(part, 0, result, offset, part.Length);
                offset += part.Length;
            }

            return result;
        }

        private static void To64(StringBuilder builder, int value, int count)
        {
            for (; count > 0; count--, value >>= 6)
                builder.Append(Itoa64[value & 0x3f]);
        }
    }
}
