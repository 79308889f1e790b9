using System;
using System.Windows;
using System.Windows.Input;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.Documents;
using Lantevan.Lss.Logic.DocumentView;

namespace Lss.UI.Visualization.Documents.Views
{
    /// <summary>
    /// Модель представления документа, над которым выполняется операция.
    /// </summary>
    public sealed class DocumentInfoViewModel
    {
        private readonly IDocumentViewer documentViewer;
        private Document document;

        /// <summary>
        /// Создает модель представления документа.
        /// </summary>
        /// <param name="documentViewer">Средство отображения документа.</param>
        public DocumentInfoViewModel(IDocumentViewer documentViewer)
        {
            documentViewer.AssertNotNull("documentViewer");

            this.documentViewer = documentViewer;
            DisplayCommand = new RelayCommand(Display, () => document != null);
        }

        /// <summary>
        /// Команда отображения документа.
        /// </summary>
        public ICommand DisplayCommand { get; private set; }

        /// <summary>
        /// Расширение файла, в виде которого документ открывается для просмотра.
        /// </summary>
        public string FileExtension
        {
            get
            {
                return (document == null) || (document.ViewDescriptor == null)
                    ? null
                    : document.ViewDescriptor.FileExtension;
            }
        }

        /// <summary>
        /// Задает отображаемый документ.
        /// </summary>
        /// <param name="document">Документ.</param>
        public void SetDocument(Document document)
        {
            document.AssertNotNull("document");

            this.document = document;
        }

        private void Display()
        {
            try
            {
                documentViewer.Display(document);
            }
            catch (Exception ex)
            {
                // The viewer logs its own failures; the window stays open so the user can still
                // decide on the operation.
                MessageBox.Show("Не удалось отобразить документ: " + ex.Message,
                                "Ошибка",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
        }
    }
}
