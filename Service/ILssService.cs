/*
 * Defines the HTTP contract of the service. Each operation takes one task as a JSON POST body at
 * its own path and returns the matching report as JSON. One OPTIONS operation answers browser
 * preflight requests for any path. LssService implements the contract, and Program exposes it
 * through a single WebServiceHost endpoint at the configured address.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using Lantevan.Lss.Contracts.Reports;
using Lantevan.Lss.Contracts.Tasks;
using Lantevan.Lss.Contracts.Tasks.Xml;

namespace Lantevan.Lss.Service
{
    /// <summary>
    /// Операции службы: POST, JSON на входе и выходе, по одной на задачу.
    /// </summary>
    [ServiceContract]
    public interface ILssService
    {
        /// <summary>
        /// UriTemplate is relative to the host's base address, so this operation answers POST
        /// requests to the path sign. The JSON body binds to the task parameter.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "sign", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        SignReport Sign(SignTask task);

        /// <summary>
        /// Returns a combined report from one call; signing and encryption are not exposed as two
        /// round trips here.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "signAndEncrypt", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        SignAndEncryptReport SignAndEncrypt(SignAndEncryptTask task);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "encrypt", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        EncryptReport Encrypt(EncryptTask task);

        /// <summary>
        /// Decrypt and decryptAndVerify are separate paths. Only the second also checks a signature
        /// and returns the richer report type.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "decrypt", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        DecryptReport Decrypt(DecryptTask task);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "decryptAndVerify", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        DecryptAndVerifySignReport DecryptAndVerify(DecryptAndVerifyTask task);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "verify", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        VerifyReport Verify(VerifyTask task);

        /// <summary>
        /// The XML operations carry XML inside JSON: the signed result comes back as a string in
        /// SignXmlReport.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "signXml", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        SignXmlReport SignXml(SignXmlTask task);

        /// <summary>
        /// Reuses VerifyReport, so clients read the same report shape as the verify operation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "verifySignedXml", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        VerifyReport VerifySignedXml(VerifySignedXmlTask task);

        /// <summary>
        /// Returns the same SignReport type as sign, so callers can handle both replies alike.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "specialSign01", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        SignReport SpecialSign01(SpecialSign01Task task);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "createCertificateRequest", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CertificateRequestReport CreateCertificateRequest(CreateCertificateRequestTask task);

        /// <summary>
        /// The reply is a plain Report, which the service fills with only the request id.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "installCertificate", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Report InstallCertificate(InstallCertificateTask task);

        /// <summary>
        /// Hash is the only operation whose implementation uses neither a document nor
        /// authorization.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "hash", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        HashReport Hash(HashTask task);

        /// <summary>
        /// Ответ на предварительный запрос браузера (CORS).
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "OPTIONS", UriTemplate = "*")]
        void Preflight();
    }
}
