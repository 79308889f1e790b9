namespace Lantevan.Lss.Logic.Implementation.DocumentView
{
    using System.Windows;

    using Common.Extensions;
    using Logic.Documents;
    using Logic.DocumentView;

    /// <summary>
    /// Запрет на отображение документа.
    /// </summary>
    public sealed class ForbiddenDocumentViewer : IDocumentViewer
    {
        #region Public Methods

        /// <summary>
        /// Выводит сообщение о запрете открытия документа.
        /// </summary>
        /// <param name="document">Документ.</param>
        public void Display(Document document)
        {
            // Only a message is shown; no file is written and nothing is returned to the caller.
            MessageBox.Show("Формат данного документа не поддерживается для отображения.",
                            "Ошибка",
                            MessageBoxButton.OK,
                            MessageBoxImage.Hand);
        }

        #endregion
    }
}
