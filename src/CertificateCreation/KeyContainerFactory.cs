/*
 * Creates the key container for a certificate request from the template's CSP selection claim. The
 * claim gives the CSP parameters for the container name and the key size, and the optional pin is
 * passed along unchanged.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using Lantevan.CustomBazinga.Pki.Crypt;
using Lantevan.CustomBazinga.Pki.Template;
using Lantevan.CustomBazinga.Pki.X509;

namespace Lantevan.Lss.Logic.Implementation.CertificateCreation
{
    public sealed class KeyContainerFactory
    {
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
            Justification =
                "Метод предоставляется классом UserCertificateRequestCreator, который выполняет все необходимые проверки.")]
        public KeyContainer Create(CertificateTemplate template, string containerName, string pin = null)
        {
            // UserCertificateRequestCreator reads this same claim for the hash algorithm, so one
            // claim sets both the key and the signing hash.
            var cspSelectionClaim = template.GetClaim<Lantevan.CustomBazinga.Pki.Template.Claims.CspSelectionClaim>();

            CspParameters cspParameters = cspSelectionClaim.GetCspParameters(containerName);
            return KeyContainerProvider.Create(cspParameters, cspSelectionClaim.KeySize, pin);
        }
    }
}
