namespace Lantevan.Lss.Logic.Implementation.Documents
{
    using Contracts.Tasks;
    using Logic.Documents;

    /// <summary>
    /// Документ, подлежащий специальной подписи SpecialSign01.
    /// </summary>
    public sealed class SpecialSign01Document : Document, IDocumentWithSignCertificate
    {
        #region Constructors

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="task">Типизированная задача.</param>
        public SpecialSign01Document(SpecialSign01Task task) : base(task)
        {
            // The bytes are kept as given; GetRawData returns them without conversion.
            this.dataToSign = task.DataToSign;
            // Kept as Base64 text, the encoding it has in the task; decoding happens elsewhere.
            this.SignCertificateBase64 = task.SignCertificate;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Requested SignCertificateBase64
        /// </summary>
        public string SignCertificateBase64 {get; private set;}
        #endregion

        #region Public Methods

        /// <summary>
        /// Возвращает исходные данные.
        /// </summary>
        /// <returns>Исходные данные.</returns>
        public override byte[] GetRawData()
        {
            return this.dataToSign;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Данные для подписи.
        /// </summary>
        private readonly byte[] dataToSign;

        #endregion
    }
}
