/*
 * Derives the private key container name that is handed to a CSP. The constructor fixes the folder
 * from the provider. Providers whose name starts with a fixed prefix get a folder under the user's
 * local application data, and others get none. The name is either newly generated or copied from
 * an existing container name. NameForCsp joins the folder and the name when there is a folder.
 */
using System;
using Lantevan.Lss.Common.DotNet4Emulation;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.CryptoProviders;
using Nelibur.Sword.DataStructures;
using Nelibur.Sword.Extensions;

namespace Lantevan.Lss.Logic.Implementation.CryptoProviders
{
    /// <summary>
    ///     Имя закрытого ключа в контейнере.
    /// </summary>
    public sealed class PrivateKeyContainerName : IPrivateKeyContainerName
    {
        private const string ContainerNamePrefix = "lss";
        private const string LantevanContainersSubPath = @"\LanteVan\Containers";
        private const string LantevanProviderPrefix = "Lantevan";

        /// <summary>
        ///     Конструктор.
        /// </summary>
        public PrivateKeyContainerName(ICryptoProvider cryptoProvider, 
            IPrivateKeyContainerName privateKeyContainerName = null)
        {
            cryptoProvider.AssertNotNull("cryptoProvider");

            Folder = GetFolder(cryptoProvider);
            // When copying, only Name is taken over and Folder is recomputed for this provider, so
            // the same name can move into or out of the folder.
            Name = privateKeyContainerName == null ? GenerateName() : privateKeyContainerName.Name;
        }

        /// <summary>
        ///     Путь к папке с контейнером.
        /// </summary>
        public Option<string> Folder { get; private set; }

        /// <summary>
        ///     Имя контейнера.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        ///     Имя контейнера с папкой для безопасности.
        /// </summary>
        public string NameForCsp
        {
            // With a folder this gives folder\name via Path.Combine; otherwise it gives the bare
            // name.
            get { return Folder.HasValue ? System.IO.Path.Combine(Folder.Value, Name) : Name; }
        }

        private static string GenerateName()
        {
            // Yields "lss-" followed by a GUID in its default hyphenated form, so each call
            // produces a distinct name.
            return string.Format("{0}-{1}", ContainerNamePrefix, Guid.NewGuid());
        }

        private Option<string> GetFolder(ICryptoProvider cryptoProvider)
        {
            // For providers without the prefix, null is passed to ToOption, and NameForCsp then
            // falls back to the bare name when Folder has no value.
            return (IsLantevanProvider(cryptoProvider)
                ? GetLantevanContainerFolder()
                : null).ToOption();
        }

        private string GetLantevanContainerFolder()
        {
            // This is plain concatenation, which relies on the subpath's leading backslash as the
            // separator.
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
                   LantevanContainersSubPath;
        }

        private bool IsLantevanProvider(ICryptoProvider cryptoProvider)
        {
            // Blank names never count as prefixed; the prefix test ignores case.
            if (StringUtils.IsNullOrWhiteSpace(cryptoProvider.Name))
            {
                return false;
            }
            return cryptoProvider.Name.StartsWith(LantevanProviderPrefix, 
                System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
