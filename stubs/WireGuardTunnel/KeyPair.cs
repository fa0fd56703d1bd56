// Stand-in for the WireGuard tunnel library's key pair (Foundation.Vpn.WireGuard.Tunnel.KeyPair):
// a Curve25519 (X25519) key pair, both keys base64 as WireGuard writes them.
using System;
using System.Numerics;
using System.Security.Cryptography;

namespace Foundation.Vpn.WireGuard.Tunnel
{
    public sealed class KeyPair
    {
        private static readonly BigInteger P = BigInteger.Pow(2, 255) - 19;
        private static readonly BigInteger A24 = 121665;

        private KeyPair(string publicKey, string privateKey)
        {
            Public = publicKey;
            Private = privateKey;
        }

        public string Public { get; }

        public string Private { get; }

        /// <summary>
        /// A new random private key (clamped as X25519 requires) and its public key.
        /// </summary>
        public static KeyPair Generate()
        {
            var privateKey = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(privateKey);
            }

            privateKey[0] &= 248;
            privateKey[31] &= 127;
            privateKey[31] |= 64;

            var basePoint = new byte[32];
            basePoint[0] = 9;

            var publicKey = ScalarMult(privateKey, basePoint);
            return new KeyPair(Convert.ToBase64String(publicKey), Convert.ToBase64String(privateKey));
        }

        /// <summary>
        /// X25519 scalar multiplication (RFC 7748, Montgomery ladder).
        /// </summary>
        private static byte[] ScalarMult(byte[] scalar, byte[] uCoordinate)
        {
            var k = ToInteger(scalar);
            var u = ToInteger(uCoordinate) & ((BigInteger.One << 255) - 1);

            BigInteger x1 = u, x2 = 1, z2 = 0, x3 = u, z3 = 1;
            var swap = 0;

            for (var t = 254; t >= 0; t--)
            {
                var bit = (int)((k >> t) & 1);
                swap ^= bit;
                if (swap == 1)
                {
                    (x2, x3) = (x3, x2);
                    (z2, z3) = (z3, z2);
                }

                swap = bit;

                var a = Mod(x2 + z2);
                var aa = Mod(a * a);
                var b = Mod(x2 - z2);
                var bb = Mod(b * b);
                var e = Mod(aa - bb);
                var c = Mod(x3 + z3);
                var d = Mod(x3 - z3);
                var da = Mod(d * a);
                var cb = Mod(c * b);
                x3 = Mod((da + cb) * (da + cb));
                z3 = Mod(x1 * Mod((da - cb) * (da - cb)));
                x2 = Mod(aa * bb);
                z2 = Mod(e * (aa + A24 * e));
            }

            if (swap == 1)
            {
                (x2, x3) = (x3, x2);
                (z2, z3) = (z3, z2);
            }

            var result = Mod(x2 * BigInteger.ModPow(z2, P - 2, P));
            return ToBytes(result);
        }

        private static BigInteger Mod(BigInteger value)
        {
            var result = value % P;
            return result.Sign < 0 ? result + P : result;
        }

        private static BigInteger ToInteger(byte[] littleEndian)
        {
            var bytes = new byte[littleEndian.Length + 1];
            Array.Copy(littleEndian, bytes, littleEndian.Length);
            return new BigInteger(bytes);
        }

        private static byte[] ToBytes(BigInteger value)
        {
            var bytes = value.ToByteArray();
            var result = new byte[32];
            Array.Copy(bytes, result, Math.Min(32, bytes.Length));
            return result;
        }
    }
}
