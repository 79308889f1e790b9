/*
 * Reads CMS/PKCS#7 signed blobs through SignedCms. It can extract the embedded content, test
 * whether bytes decode as signed data, and verify every signer. Verify checks each top-level
 * signer cryptographically, then checks its certificate through ICertificateVerifier, then handles
 * its countersigners recursively in the same way. Signature and certificate failures are recorded
 * as messages in the returned items. Exceptions are thrown only when decoding fails, when there
 * are no signers, or when something other than a CryptographicException comes out of a signature
 * check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;

using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Contracts.Model;
using Lantevan.Lss.Logic.Cryptography;

namespace Lantevan.Lss.Logic.Implementation.Cryptography
{
    public sealed class SignatureVerifier : ISignatureVerifier
    {
        private readonly ICertificateVerifier certificateVerifier;

        public SignatureVerifier(ICertificateVerifier certificateVerifier)
        {
            certificateVerifier.AssertNotNull("certificateVerifier");

            this.certificateVerifier = certificateVerifier;
        }

        public byte[] GetSignedContent(byte[] signedData)
        {
            // Decoding is always in attached mode. A detached signature therefore decodes with
            // empty content, which is rejected below.
            SignedCms signedCms = Decode(signedData);
            byte[] data = signedCms.ContentInfo.Content;
            if (data.Length == 0)
            {
                throw new InvalidOperationException("Невозможно получить данные для открепленной подписи.");
            }

            return data;
        }

        /// <summary>
        /// Any exception from decoding, including null input, makes the answer false.
        /// </summary>
        public bool IsSignedData(byte[] data)
        {
            try
            {
                Decode(data);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public SignatureVerificationInfo Verify(SignatureVerificationParameters verificationParameters)
        {
            ObjectExtensions.AssertNotNull(verificationParameters, "Не заданы параметры для проверки подписи.");
            // This overload picks detached or attached mode from the parameters.
            SignedCms signedCms = Decode(verificationParameters);
            // Only top-level signers are counted. Countersigners sit underneath them.
            if (signedCms.SignerInfos.Count == 0)
            {
                throw new InvalidOperationException("Документ не подписан.");
            }

            var result = new SignatureVerificationInfo(verificationParameters.RequestId)
                         {
                             OriginalContent = signedCms.ContentInfo.Content,
                             Signs =
                                 signedCms.SignerInfos.Cast<SignerInfo>().Select(x => VerifySign(x)).ToList()
                         };

            return result;
        }

        private static SignedCms Decode(SignatureVerificationParameters verificationParameters)
        {
            // For detached signatures, the original content must be supplied with the detached
            // flag so that Decode can bind the signature to it. Otherwise the content is read from
            // the blob itself.
            var result = verificationParameters.IsSignDetached
                         ? new SignedCms(new ContentInfo(verificationParameters.OriginalContent), true)
                         : new SignedCms();

            result.Decode(verificationParameters.SignedData);
            
            return result;
        }

        private static SignedCms Decode(byte[] data)
        {
            // No request id is needed, because this path only decodes and never builds a result.
            var parameters = new SignatureVerificationParameters(null)
            {
                IsSignDetached = false,
                SignedData = data
            };
            return Decode(parameters);
        }

        private CertificateVerificationInfo VerifyCertificate(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            var certInfo = new CertificateVerificationInfo();

            // Certificate will be null if it wasn't found
            if (certificate == null)
            {
                certInfo.ErrorMessage = "Для подписи не задан сертификат.";
                return certInfo;
            }

            // The certificate is attached before checking, so a failed result still shows which
            // certificate was involved.
            certInfo.Certificate = certificate;

            // Verify certificate
            try
            {
                // Revocation, expiry and signature checks are requested. Any exception from the
                // verifier, or from the usage check below, becomes ErrorMessage.
                this.certificateVerifier.Verify(certificate, CertificateVerifyFlags.CheckCertificateRevocation | CertificateVerifyFlags.CheckExpirationDate
                                | CertificateVerifyFlags.CheckSignatures);

                // NOTE: Вне цепочки сертификаты не проверяются, поэтому необходимо явно проверить, что сертификат предназначен для подписи документа.
                if (!certificate.HasDigitalSignatureKeyUsage())
                {
                    // This exception is thrown into the catch below, so it ends up as the item's
                    // ErrorMessage rather than leaving the method.
                    throw new InvalidOperationException("Сертификат не предназначен для подписи документов.");
                }

                // IsValid is set only once both the chain check and the digital-signature usage
                // check have passed.
                certInfo.IsValid = true;
            }
            catch (Exception certError)
            {
                certInfo.ErrorMessage = certError.Message;
            }

            return certInfo;
        }

        private List<VerificationItem> VerifyCoSigners(SignerInfo signer)
        {
            // Each countersigner becomes a VerificationItem with its own CoSigns, so the recursion
            // goes as deep as the nesting in the data.
            var result = signer.CounterSignerInfos.Cast<SignerInfo>().Select(x => VerifySign(x)).ToList();
            return result;
        }

        private VerificationItem VerifySign(SignerInfo signer)
        {
            var result = new VerificationItem();
            try
            {
                // Passing true checks only the signature value and skips certificate validation,
                // which VerifyCertificate does separately with explicit flags.
                signer.CheckSignature(true);
                result.IsSignValid = true;
            }
            catch (CryptographicException)
            {
                result.ErrorMessage = "Некорректная подпись.";
                result.IsSignValid = false;
            }

            // The certificate is checked even when the signature failed, so both errors can be
            // reported.
            result.CertificateInfo = VerifyCertificate(signer.Certificate);
            result.CoSigns = VerifyCoSigners(signer);
            return result;
        }
    }
}
