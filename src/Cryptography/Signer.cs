/*
 * Produces a CMS signature. It first verifies the signing certificate, with flags that depend on
 * VerifyCertificate. It then either adds a parallel signature to an existing SignedCms, when Data
 * decodes as CMS, or wraps Data as new content, attached or detached. Next it computes the
 * signature, optionally adds timestamps through ITimeStampService, and encodes. The order matters:
 * a bad certificate throws before anything is signed, and timestamps are added before Encode so
 * that they appear in the output.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.Cryptography;
using Nelibur.Sword.Extensions;

namespace Lantevan.Lss.Logic.Implementation.Cryptography
{
    public sealed class Signer : ISigner
    {
        /// <summary>
        /// Used when Data decodes as an existing signature but has no content to sign over.
        /// </summary>
        private const string NoContentForDetachedSignatureErrorMessage =
            "При создании параллельной подписи для имеющейся открепленной подписи необходимо задать исходные данные и выставить флаг открепления";

        private readonly ICertificateVerifier certificateVerifier;

        private readonly ITimeStampService timeStampService;

        public Signer(ITimeStampService timeStampService, ICertificateVerifier certificateVerifier)
        {
            timeStampService.AssertNotNull("timeStampService");
            certificateVerifier.AssertNotNull("certificateVerifier");

            this.timeStampService = timeStampService;
            this.certificateVerifier = certificateVerifier;
        }

        public byte[] Sign(SignatureParameters signatureParameters)
        {
            signatureParameters.AssertNotNull("signatureParameters");
            // Throws whatever the verifier throws. If VerifyCertificate is false, the flags are
            // None.
            VerifyCertificate(signatureParameters);
            SignedCms signedCms = CreateSignedCms(signatureParameters);
            ComputeSignature(signedCms, signatureParameters);
            AddTimeStampIfRequired(signedCms, signatureParameters);
            return signedCms.Encode();
        }

        private static void ComputeSignature(SignedCms signedCms, SignatureParameters signatureParameters)
        {
            // The chain is embedded without the root when revocation checking was requested.
            // Otherwise only the end certificate is embedded. For example, VerifyCertificate false
            // gives None, which gives EndCertOnly.
            var cmsSigner = new CmsSigner(signatureParameters.Certificate) {
                IncludeOption = (GetCertificateVerifyFlags(signatureParameters)
                                     .ContainsFlag(CertificateVerifyFlags.CheckCertificateRevocation)
                                     ? X509IncludeOption.ExcludeRoot
                                     : X509IncludeOption.EndCertOnly) };
            
            // Silent false lets the crypto provider prompt the user, for instance for a key PIN.
            signedCms.ComputeSignature(cmsSigner, false);
        }

        private static SignedCms CreateSignedCms(SignatureParameters signatureParameters)
        {
            SignedCms result;
            // If Data is already a signature, the new signature is added next to the existing
            // signer infos.
            if (TryDecodeSignedCms(signatureParameters, out result))
            {
                return result;
            }

            // Otherwise Data is raw content, and IsDetach decides whether it is embedded in the
            // output.
            var contentInfo = new ContentInfo(signatureParameters.Data);
            return new SignedCms(contentInfo, signatureParameters.IsDetach);
        }

        private static CertificateVerifyFlags GetCertificateVerifyFlags(SignatureParameters signatureParameters)
        {
            if (!signatureParameters.VerifyCertificate)
            {
                return CertificateVerifyFlags.None;
            }
            // These are the same three flags SignatureVerifier uses for its certificate check.
            return CertificateVerifyFlags.CheckCertificateRevocation |
                                             CertificateVerifyFlags.CheckExpirationDate | CertificateVerifyFlags.CheckSignatures;
        }

        private static SignedCms GetSignedCmsByOriginalData(SignatureParameters signatureParameters)
        {
            // Without original data, a plain SignedCms takes its content from the decoded blob. A
            // detached blob then yields empty content and fails below.
            if (signatureParameters.OriginalData.IsNullOrEmpty())
            {
                return new SignedCms();
            }

            return new SignedCms(new ContentInfo(signatureParameters.OriginalData), signatureParameters.IsDetach);
        }

        private static bool TryDecodeSignedCms(SignatureParameters signatureParameters, out SignedCms signedCms)
        {   
            signedCms = GetSignedCmsByOriginalData(signatureParameters);
            try
            {
                // Bytes that are not CMS throw CryptographicException here and fall back to being
                // treated as content. Other exception types propagate.
                signedCms.Decode(signatureParameters.Data);
            }
            catch (CryptographicException)
            {
                return false;
            }

            // Empty content after decoding means a detached signature arrived without
            // OriginalData, or without IsDetach being set.
            if (signedCms.ContentInfo.Content.IsNullOrEmpty())
            {
                throw new InvalidOperationException(NoContentForDetachedSignatureErrorMessage);
            }

            return true;
        }

        private void AddTimeStampIfRequired(SignedCms signedCms, SignatureParameters signatureParameters)
        {
            signatureParameters.TspConnection.Do(x =>
                {
                    this.timeStampService.AddTimeStamps(signedCms, x);
                    return;
                });
        }

        private void VerifyCertificate(SignatureParameters signatureParameters)
        {
            CertificateVerifyFlags flags = GetCertificateVerifyFlags(signatureParameters);
            // The same flags also decide IncludeOption in ComputeSignature, so both follow
            // VerifyCertificate.
            this.certificateVerifier.Verify(signatureParameters.Certificate, flags);
        }
    }
}
