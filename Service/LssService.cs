/*
 * Implements the web operations by passing each one to Run. Run executes the operation on a new
 * STA thread that carries the caller's operation context, checks the website filter, and holds a
 * lock from ILocker. Inside, most operations build a document from the task, authorize it with an
 * authorizer made for that document, and resolve the crypto service they need from the container
 * on each call. One service instance serves concurrent calls. Errors are captured on the worker
 * thread and rethrown on the request thread, where ErrorMessageBehavior reports them.
 */
using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading;
using System.Xml;
using Lantevan.CustomBazinga.Xml;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Contracts.Reports;
using Lantevan.Lss.Contracts.Tasks;
using Lantevan.Lss.Contracts.Tasks.Xml;
using Lantevan.Lss.Logic;
using Lantevan.Lss.Logic.Authorization;
using Lantevan.Lss.Logic.Authorization.ByPass;
using Lantevan.Lss.Logic.Cryptography;
using Lantevan.Lss.Logic.Documents;
using Lantevan.Lss.Logic.Implementation.CertificateCreation;
using Lantevan.Lss.Logic.Implementation.Documents;
using Lantevan.Lss.Logic.Implementation.Documents.Creators;
using Lantevan.Lss.Logic.Locking;
using Lss.Logic.Implementation.Documents;
using Nelibur.Sword.DataStructures;
using Task = Lantevan.Lss.Contracts.Tasks.Base.Task;

namespace Lantevan.Lss.Service
{
    /// <summary>
    /// Веб-служба: каждая задача выполняется в своем STA-потоке под блокировкой.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class LssService : ILssService
    {
        /// <summary>
        /// With a single instance and concurrent calls, this container is the only state the calls
        /// share. Every dependency is resolved through it inside each call.
        /// </summary>
        private readonly DIContainer container;

        public LssService(DIContainer container)
        {
            this.container = container;
        }

        public SignReport Sign(SignTask task)
        {
            return Run(task, x =>
            {
                var document = new DocumentToSign(x, Resolve<ISignatureVerifier>());
                // Arguments are evaluated left to right, so Authorize runs and must succeed before
                // the signer is resolved. The certificate it returns is the one used to sign.
                return document.Sign(Authorize(document).Certificate, Resolve<ISigner>());
            });
        }

        public SignAndEncryptReport SignAndEncrypt(SignAndEncryptTask task)
        {
            return Run(task, x =>
            {
                var document = new DocumentToSignAndEncrypt(x, Resolve<ISignatureVerifier>());
                return document.SignAndEncrypt(Authorize(document).Certificate, Resolve<ISigner>(), Resolve<IEncryptor>(), x.RequestId);
            });
        }

        public EncryptReport Encrypt(EncryptTask task)
        {
            return Run(task, x =>
            {
                var document = new DocumentToEncrypt(x);
                // The authorization result is unused here; the call matters only because it either
                // returns or throws.
                Authorize(document);
                return document.Encrypt(Resolve<IEncryptor>());
            });
        }

        public DecryptReport Decrypt(DecryptTask task)
        {
            return Run(task, x =>
            {
                var document = new DocumentToDecrypt(x, Resolve<IDecryptor>());
                Authorize(document);
                return document.Decrypt();
            });
        }

        public DecryptAndVerifySignReport DecryptAndVerify(DecryptAndVerifyTask task)
        {
            return Run(task, x =>
            {
                var document = new DocumentToDecryptAndVerify(x);
                // Unlike the sign and encrypt paths, decryption and verification run before
                // Authorize. The report is returned only if authorization then succeeds.
                var report = document.DecryptAndVerifySign(Resolve<IDecryptor>(), Resolve<ISignatureVerifier>());
                Authorize(document);
                return report;
            });
        }

        public VerifyReport Verify(VerifyTask task)
        {
            return Run(task, x =>
            {
                var document = new DocumentToVerifySign(x);
                var report = document.VerifySign(Resolve<ISignatureVerifier>());
                // Verification also runs before authorization, as in DecryptAndVerify.
                Authorize(document);
                return report;
            });
        }

        public SignXmlReport SignXml(SignXmlTask task)
        {
            return Run(task, x =>
            {
                var document = new DocumentToSignXml(x);
                byte[] signedXml = document.Sign(Authorize(document).Certificate, Resolve<XmlSigner>());
                // The signed bytes are parsed and reserialized as a string so they fit the JSON
                // report.
                return new SignXmlReport(x.RequestId) { SignedXml = ReadXml(signedXml) };
            });
        }

        public VerifyReport VerifySignedXml(VerifySignedXmlTask task)
        {
            return Run(task, x =>
            {
                var document = new DocumentToVerifySignedXml(x);
                var info = document.VerifyXml(Resolve<XmlSignVerifier>(), Resolve<ICertificateVerifier>());
                Authorize(document);
                return info.ToReport();
            });
        }

        public SignReport SpecialSign01(SpecialSign01Task task)
        {
            return Run(task, x =>
            {
                var document = new SpecialSign01Document(x);
                var certificate = Authorize(document).Certificate;
                // The parameters are built here rather than by the document. They request a
                // detached signature with no time-stamp connection, and take the certificate check
                // from the task.
                var parameters = new SignatureParameters
                {
                    Data = document.GetRawData(),
                    Certificate = certificate,
                    IsDetach = true,
                    TspConnection = Option<TspConnectionParameters>.Empty,
                    VerifyCertificate = document.VerifyCertificate
                };
                return new SignReport(x.RequestId)
                {
                    SignedData = Resolve<ISigner>().Sign(parameters),
                    SignCertificateJson = certificate.ToJson()
                };
            });
        }

        public CertificateRequestReport CreateCertificateRequest(CreateCertificateRequestTask task)
        {
            return Run(task, x =>
            {
                // This document comes from a creator resolved from the container, not from a
                // constructor as in the other operations.
                var document = Resolve<CertificateRequestDocumentCreator>().Create(x);
                Authorize(document);
                var parameters = new CertificateRequestParameters
                {
                    CryptoProvider = document.CryptoProvider,
                    ContainerNameForCsp = document.PrivateKeyContainerName.NameForCsp,
                    Subject = document.Subject,
                    ExtеndedKeyUsages = document.ExtendedKeyUsages
                };
                return new CertificateRequestReport(x.RequestId) { Request = Resolve<UserCertificateRequestCreator>().Create(parameters) };
            });
        }

        public Report InstallCertificate(InstallCertificateTask task)
        {
            return Run(task, x =>
            {
                // No document is built and Authorize is not called: the certificate from the task
                // goes straight to the installer.
                Resolve<UserCertificateInstaller>().InstallCertificateIssuedByRequest(x.Certificate.ToCertificate());
                return new Report(x.RequestId);
            });
        }

        public HashReport Hash(HashTask task)
        {
            // Only Run's website filter and lock apply here.
            return Run(task, x => new HashReport(x.RequestId) { Hash = Resolve<IHasher>().ComputeHash(x.Data) });
        }

        public void Preflight()
        {
            // Preflight does not go through Run, so it uses no worker thread, filter or lock. It
            // only sends the CORS answer allowing POST with a Content-Type header.
            var headers = WebOperationContext.Current.OutgoingResponse.Headers;
            AllowOrigin(headers);
            headers["Access-Control-Allow-Methods"] = "POST, OPTIONS";
            headers["Access-Control-Allow-Headers"] = "Content-Type";
        }

        /// <summary>
        /// Разрешает ответ странице, приславшей запрос: повторяет ее Origin.
        /// </summary>
        internal static void AllowOrigin(WebHeaderCollection responseHeaders)
        {
            var context = WebOperationContext.Current;
            // With no current web context, or a request without an Origin header, origin stays
            // null and no header is added.
            string origin = context == null ? null : context.IncomingRequest.Headers["Origin"];
            if (origin != null)
            {
                // The header repeats the request's own Origin value. Deciding which sites may
                // proceed is left to IWebsiteFilter in Run.
                responseHeaders["Access-Control-Allow-Origin"] = origin;
            }
        }

        private static string ReadXml(byte[] xml)
        {
            // Whitespace is preserved because changing it in signed XML can break the signature.
            var document = new XmlDocument { PreserveWhitespace = true };
            document.Load(new MemoryStream(xml));
            return document.OuterXml;
        }

        private AuthorizationInfo Authorize(Document document)
        {
            // The factory makes a new authorizer for each document. The AuthorizationInfo it
            // returns carries the certificate that the signing operations use.
            return Resolve<IAuthorizerFactory>().CreateAuthorizer(document).Authorize(document);
        }

        private T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        /// <summary>
        /// Выполняет задачу в отдельном STA-потоке (его требуют окна) в контексте текущего запроса;
        /// исключение передается ErrorMessageBehavior.
        /// </summary>
        private TReport Run<TTask, TReport>(TTask task, Func<TTask, TReport> operation) where TTask : Task
        {
            // Set on the request thread, where WebOperationContext.Current belongs to this call.
            AllowOrigin(WebOperationContext.Current.OutgoingResponse.Headers);
            // OperationContext.Current is per thread. It is captured here and restored on the
            // worker by OperationContextScope, so code running there sees this request.
            var operationContext = OperationContext.Current;
            TReport report = default(TReport);
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using (new OperationContextScope(operationContext))
                    {
                        // The filter runs before the lock is taken, so a refused request never
                        // takes the lock.
                        if (!Resolve<IWebsiteFilter>().IsProcessingAllowed())
                        {
                            throw new InvalidOperationException("Обработка запросов не разрешена.");
                        }

                        // The using statement accepts a null from TryGetLock, and the operation
                        // still runs. A returned lock is released by Dispose even if the operation
                        // throws.
                        using (Resolve<ILocker>().TryGetLock(task))
                        {
                            report = operation(task);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Every exception, including the filter refusal, is kept for the request
                    // thread. An unhandled exception on this worker would end the process.
                    error = ex;
                }
            });
            // The apartment state must be set before Start. Windows opened during the operation
            // need STA.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Join blocks the request thread until the task finishes, so each call holds a WCF
            // thread and its own worker.
            thread.Join();

            if (error != null)
            {
                // Rethrowing on the request thread lets WCF see the failure. ErrorMessageBehavior
                // then turns its message into the HTTP 500 reply.
                throw error;
            }
            return report;
        }
    }
}
