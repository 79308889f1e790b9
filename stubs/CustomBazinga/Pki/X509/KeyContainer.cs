// Stand-in for Lantevan.CustomBazinga.Pki.X509.KeyContainer (the maker's PKI library, not
// available): a GOST R 34.10-2001 key pair kept by the stand-in's software provider.
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;

namespace Lantevan.CustomBazinga.Pki.X509
{
    /// <summary>
    /// Контейнер ключей.
    /// </summary>
    public sealed class KeyContainer
    {
        internal KeyContainer(CspParameters cspParameters, AsymmetricCipherKeyPair keyPair, SubjectPublicKeyInfo publicKeyInfo)
        {
            CspParameters = cspParameters;
            KeyPair = keyPair;
            PublicKeyInfo = publicKeyInfo;
        }

        /// <summary>
        /// Параметры контейнера: провайдер, его тип, имя контейнера.
        /// </summary>
        internal CspParameters CspParameters { get; private set; }

        internal AsymmetricCipherKeyPair KeyPair { get; private set; }

        internal SubjectPublicKeyInfo PublicKeyInfo { get; private set; }
    }
}
