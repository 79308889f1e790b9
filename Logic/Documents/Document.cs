/*
 * Base type for documents built from incoming tasks. It holds the request id and copies the view
 * descriptor, bypass flag and certificate-check flag from the task. Subclasses supply the raw
 * bytes through GetRawData. The service authorizes such a document and then signs, encrypts,
 * decrypts or verifies it.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Contracts;
using Lantevan.Lss.Contracts.Tasks.Base;

namespace Lantevan.Lss.Logic.Documents
{
    /// <summary>
    /// Документ, созданный из задачи: то, что пользователь подтверждает.
    /// </summary>
    public abstract class Document
    {
        protected Document(string requestId)
        {
            RequestId = requestId;
        }

        /// <summary>
        /// Chains to the request-id constructor first, then copies the task's settings.
        /// </summary>
        protected Document(Task task) : this(task.RequestId)
        {
            var visualizableTask = task as IVisualizableTask;
            // A task that is not an IVisualizableTask makes the as-cast return null, so
            // ByPassVisualization starts false; the public setter can change it later.
            ByPassVisualization = visualizableTask != null && visualizableTask.ByPassVisualization;
            ViewDescriptor = task.ViewDescriptor;
            VerifyCertificate = task.VerifyCertificate;
        }

        public string RequestId { get; private set; }

        /// <summary>
        /// Выполнять без окон подтверждения.
        /// </summary>
        public bool ByPassVisualization { get; set; }

        public ViewDescriptor ViewDescriptor { get; private set; }

        public bool VerifyCertificate { get; private set; }

        /// <summary>
        /// SpecialSign01 passes these bytes directly to the signer as the data of a detached
        /// signature.
        /// </summary>
        public abstract byte[] GetRawData();

        protected List<X509Certificate2> DecodeEncryptCertificates(List<string> certificates)
        {
            // ConvertAll keeps the order and count, giving one certificate per input string. A
            // null list throws instead of yielding an empty one.
            return certificates.ConvertAll(x => x.ToCertificate());
        }
    }

    /// <summary>
    /// Документ, подписываемый сертификатом из задачи.
    /// </summary>
    public interface IDocumentWithSignCertificate
    {
        string SignCertificateBase64 { get; }
    }
}
