namespace Lss.Logic.Implementation.Documents
{
    using System.Collections.Generic;

    using Lantevan.Lss.Common.Extensions;
    using Lantevan.Lss.Contracts.Reports;
    using Lantevan.Lss.Contracts.Model;
    using Lantevan.Lss.Contracts.Tasks;
    using Lantevan.Lss.Logic.Cryptography;
    using Lantevan.Lss.Logic.Documents;

    /// <summary>
    /// Документ, подпись которого необходимо проверить.
    /// </summary>
    public sealed class DocumentToVerifySign : Document
    {
        #region Constructors

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="task">Типизированная задача.</param>
        public DocumentToVerifySign(VerifyTask task)
            : base(task)
        {
            // Only the parameters are built here; verificationInfo stays null until VerifySign
            // runs.
            this.verificationParameters = CreateVerificationParameters(task);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Requested Signs
        /// </summary>
        public List<VerificationItem> Signs
        {
            // This throws NullReferenceException if read before VerifySign, because
            // verificationInfo is set only there.
            get { return this.verificationInfo.Signs; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Возвращает исходные данные документа.
        /// </summary>
        /// <returns>Исходные данные документа.</returns>
        public override byte[] GetRawData()
        {
            // Same precondition as Signs: VerifySign must be called first, or this throws.
            return this.verificationInfo.OriginalContent;
        }

        /// <summary>
        /// Проверяет подпись.
        /// </summary>
        /// <param name="signatureVerifier">Верификатор подписей.</param>
        /// <returns>Отчет.</returns>
        public VerifyReport VerifySign(ISignatureVerifier signatureVerifier)
        {
            this.VerifySignData(signatureVerifier);

            return this.verificationInfo.ToReport();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Создает параметры необходимые для проверки подписи.
        /// </summary>
        /// <param name="verifyTask">Задача.</param>
        /// <returns>Параметры необходимые для проверки подписи.</returns>
        private static SignatureVerificationParameters CreateVerificationParameters(VerifyTask verifyTask)
        {
            // IsAttached is inverted, because the verifier expects a detached flag: a true
            // IsAttached gives IsSignDetached false.
            var verificationParameters = new SignatureVerificationParameters(verifyTask.RequestId)
            {
                IsSignDetached = !verifyTask.IsAttached,
                SignedData = verifyTask.SignedData,
                OriginalContent = verifyTask.OriginalData
            };

            return verificationParameters;
        }

        /// <summary>
        /// Производит проверку данных подписи.
        /// </summary>
        /// <param name="signatureVerifier">Верификатор подписей.</param>
        private void VerifySignData(ISignatureVerifier signatureVerifier)
        {
            this.verificationInfo = signatureVerifier.Verify(this.verificationParameters);
        }

        /// <summary>
        /// Параметры, необходимые для проверки подписи.
        /// </summary>
        private readonly SignatureVerificationParameters verificationParameters;

        /// <summary>
        /// Информация о проверке подписи документа.
        /// </summary>
        private SignatureVerificationInfo verificationInfo;

        #endregion
    }
}
