// Stand-in for Lantevan.CustomBazinga.Pki.SafeHandles.SafeCryptProviderHandle (the maker's PKI
// library, not available): a context of the stand-in's software provider, not a CryptoAPI handle.
using System;

namespace Lantevan.CustomBazinga.Pki.SafeHandles
{
    /// <summary>
    /// Контекст криптопровайдера.
    /// </summary>
    public sealed class SafeCryptProviderHandle : IDisposable
    {
        internal SafeCryptProviderHandle(string providerName, int providerType, string containerName)
        {
            ProviderName = providerName;
            ProviderType = providerType;
            ContainerName = containerName;
        }

        internal string ProviderName { get; private set; }

        internal int ProviderType { get; private set; }

        internal string ContainerName { get; private set; }

        internal bool IsClosed { get; private set; }

        public void Dispose()
        {
            IsClosed = true;
        }
    }
}
