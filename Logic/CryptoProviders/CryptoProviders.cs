/*
 * Contracts that describe installed cryptographic service providers, private key container names
 * and the data shown in the certificate request window. Absence is expressed with Option from
 * Nelibur.Sword rather than null for the default provider, the first known GOST provider and a
 * container folder.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using Nelibur.Sword.DataStructures;

namespace Lantevan.Lss.Logic.CryptoProviders
{
    /// <summary>
    /// Криптопровайдер.
    /// </summary>
    public interface ICryptoProvider
    {
        CspParameters CspParameters { get; }

        string Name { get; }

        int Type { get; }

        IPrivateKeyContainerName CreatePrivateKeyContainerName();

        IPrivateKeyContainerName CreatePrivateKeyContainerName(IPrivateKeyContainerName privateKeyContainerName);
    }

    public interface ICryptoProviderInformer
    {
        /// <summary>
        /// Returns a list, while the two lookups below may return an empty Option; callers must
        /// check the Option before using it.
        /// </summary>
        IList<ICryptoProvider> GetAll();

        Option<ICryptoProvider> GetDefaultCryptoProvider();

        Option<ICryptoProvider> GetFirstKnownGostProvider();
    }

    /// <summary>
    /// Имя контейнера закрытого ключа.
    /// </summary>
    public interface IPrivateKeyContainerName
    {
        Option<string> Folder { get; }

        string Name { get; }

        string NameForCsp { get; }
    }

    /// <summary>
    /// Данные запроса на сертификат, которые показывает окно запроса.
    /// </summary>
    public interface ICertificateRequestInitialData
    {
        string SubjectForUI { get; }

        string SiteName { get; }

        ICryptoProvider CryptoProvider { get; }

        IPrivateKeyContainerName PrivateKeyContainerName { get; }
    }
}
