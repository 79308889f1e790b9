/*
 * Data-contract tasks that a web page sends, one class per operation: CMS signing,
 * sign-and-encrypt, encryption, decryption, verification, certificate request and installation,
 * and hashing. Most derive from VisualizableTask and can require user confirmation;
 * InstallCertificateTask and HashTask derive from Task directly. Recipient and signer certificates
 * arrive as Base64 strings and payloads as byte arrays.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.Lss.Contracts.Tasks.Base;

namespace Lantevan.Lss.Contracts.Tasks
{
    [DataContract]
    public class SignTask : SignCmsTask
    {
        [DataMember]
        public byte[] DataToSign { get; set; }

        /// <summary>
        /// Исходные данные открепленной подписи, к которой добавляется подпись.
        /// </summary>
        [DataMember]
        public byte[] OriginalData { get; set; }

        [DataMember]
        public bool IsAttached { get; set; }
    }

    [DataContract]
    public class SignAndEncryptTask : SignCmsTask
    {
        [DataMember]
        public byte[] DataToSignAndEncrypt { get; set; }

        /// <summary>
        /// Сертификаты получателей в Base64.
        /// </summary>
        [DataMember]
        public List<string> Certificates { get; set; }
    }

    /// <summary>
    /// Derives from VisualizableTask, not SignCmsTask, so it has no signer certificate and no
    /// timestamp server settings.
    /// </summary>
    [DataContract]
    public class EncryptTask : VisualizableTask
    {
        [DataMember]
        public byte[] DataToEncrypt { get; set; }

        /// <summary>
        /// Сертификаты получателей в Base64.
        /// </summary>
        [DataMember]
        public List<string> Certificates { get; set; }
    }

    [DataContract]
    public class DecryptTask : VisualizableTask
    {
        [DataMember]
        public byte[] EncryptedData { get; set; }
    }

    [DataContract]
    public class DecryptAndVerifyTask : VisualizableTask
    {
        /// <summary>
        /// A DataMember without an explicit name is serialized under the property name, so the
        /// spelling EnctyptedDataAndSign is also the wire key. Renaming the property changes the
        /// format senders must use.
        /// </summary>
        [DataMember]
        public byte[] EnctyptedDataAndSign { get; set; }
    }

    [DataContract]
    public class VerifyTask : VisualizableTask
    {
        [DataMember]
        public byte[] SignedData { get; set; }

        [DataMember]
        public byte[] OriginalData { get; set; }

        [DataMember]
        public bool IsAttached { get; set; }
    }

    /// <summary>
    /// Adds only DataToSign to SignCmsTask. It has neither the OriginalData nor the IsAttached
    /// member of SignTask.
    /// </summary>
    [DataContract]
    public class SpecialSign01Task : SignCmsTask
    {
        [DataMember]
        public byte[] DataToSign { get; set; }
    }

    [DataContract]
    public class CreateCertificateRequestTask : VisualizableTask
    {
        /// <summary>
        /// Различительное имя субъекта.
        /// </summary>
        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public List<string> ExtendedKeyUsages { get; set; }
    }

    /// <summary>
    /// Установка сертификата, выпущенного по запросу этого компьютера.
    /// </summary>
    [DataContract]
    public class InstallCertificateTask : Task
    {
        /// <summary>
        /// Сертификат в Base64.
        /// </summary>
        [DataMember]
        public string Certificate { get; set; }
    }

    /// <summary>
    /// Derives from Task, not VisualizableTask, so it has no ByPassVisualization flag and is not an
    /// IVisualizableTask.
    /// </summary>
    [DataContract]
    public class HashTask : Task
    {
        [DataMember]
        public byte[] Data { get; set; }
    }
}
