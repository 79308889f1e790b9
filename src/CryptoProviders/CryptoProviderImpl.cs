using System;
using System.Security.Cryptography;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.CryptoProviders;

namespace Lantevan.Lss.Logic.Implementation.CryptoProviders
{
    /// <summary>
    ///     Реализация интерфейса <see cref="ICryptoProvider" />.
    /// </summary>
    public sealed class CryptoProviderImpl : ICryptoProvider
    {
        /// <summary>
        ///     Конструктор.
        /// </summary>
        /// <param name="cspParameters">Провайдер.</param>
        /// <exception cref="ArgumentNullException">Входные параметры равны NULL.</exception>
        /// <exception cref="ArgumentException">Формат входных параметров неверный.</exception>
        public CryptoProviderImpl(CspParameters cspParameters)
        {
            cspParameters.AssertNotNull("cspParameters");
            // A provider without a name is rejected, because Name is what equality, hashing and
            // lookup by name depend on.
            cspParameters.ProviderName.AssertNotNullOrWhiteSpace("cspParameters.ProviderName");

            // The given CspParameters object is kept as it is, and Name and Type are read from it
            // once at this point.
            CspParameters = cspParameters;
            Name = cspParameters.ProviderName;
            Type = cspParameters.ProviderType;
        }

        /// <summary>
        ///     Параметры.
        /// </summary>
        public CspParameters CspParameters { get; private set; }

        /// <summary>
        ///     Имя.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        ///     Тип.
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        ///     Равенство.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Equality depends on Name alone, which matches GetHashCode, so two instances with the
            // same provider name but different Type are equal.
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return obj is CryptoProviderImpl && Equals((CryptoProviderImpl)obj);
        }

        /// <summary>
        ///     Хэш-код.
        /// </summary>
        public override int GetHashCode()
        {
            // Name cannot be null after the constructor, but the null check keeps hashing safe
            // anyway.
            return Name == null ? 0 : Name.GetHashCode();
        }

        /// <summary>
        ///     Формирует контейнер закрытого ключа.
        /// </summary>
        public IPrivateKeyContainerName CreatePrivateKeyContainerName()
        {
            return new PrivateKeyContainerName(this);
        }

        /// <summary>
        ///     Формирует контейнер закрытого ключа на основе переданного объекта.
        /// </summary>
        /// <exception cref="ArgumentNullException">Входные параметры равны NULL.</exception>
        public IPrivateKeyContainerName CreatePrivateKeyContainerName(
            IPrivateKeyContainerName privateKeyContainerName)
        {
            // The new container keeps the given container's Name but takes its folder from this
            // provider.
            return new PrivateKeyContainerName(this, privateKeyContainerName);
        }

        private bool Equals(CryptoProviderImpl other)
        {
            // The comparison is ordinal and case-sensitive, while the informer searches by name
            // ignoring case.
            return string.Equals(Name, other.Name);
        }
    }
}
