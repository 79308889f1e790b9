using System.Runtime.Serialization;

namespace Lantevan.Lss.Contracts.Tasks.Base
{
    /// <summary>
    /// Задача, присланная веб-страницей.
    /// </summary>
    [DataContract]
    public abstract class Task
    {
        [DataMember]
        public string RequestId { get; set; }

        /// <summary>
        /// Проверять ли сертификаты операции.
        /// </summary>
        [DataMember]
        public bool VerifyCertificate { get; set; }

        [DataMember]
        public ViewDescriptor ViewDescriptor { get; set; }
    }

    /// <summary>
    /// Задача, которую пользователь подтверждает в окне.
    /// </summary>
    public interface IVisualizableTask
    {
        /// <summary>
        /// Выполнить без окна подтверждения (сайт из списка обхода).
        /// </summary>
        bool ByPassVisualization { get; }
    }

    [DataContract]
    public abstract class VisualizableTask : Task, IVisualizableTask
    {
        [DataMember]
        public bool ByPassVisualization { get; set; }
    }

    /// <summary>
    /// Задача подписи CMS.
    /// </summary>
    [DataContract]
    public abstract class SignCmsTask : VisualizableTask
    {
        /// <summary>
        /// Сертификат подписи в Base64.
        /// </summary>
        [DataMember]
        public string SignCertificate { get; set; }

        [DataMember]
        public string TspServerUrl { get; set; }

        [DataMember]
        public int? TspServerTimeoutInMilliseconds { get; set; }
    }
}
