namespace Lantevan.Lss.Logic.Implementation.DocumentView
{
    using System;
    using System.IO;

    using Common.Extensions;
    using Logic.Documents;
    using Logic.DocumentView;

    /// <summary>
    /// Рабочее пространство для работы с документом.
    /// </summary>
    public sealed class DocumentWorkspace
    {
        #region Constructors

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="fileSystem">Средство для работы с файловой системой.</param>
        /// <param name="tempFileStorage">Хранилище временных файлов.</param>
        public DocumentWorkspace(IFileSystem fileSystem, ITempFileStorage tempFileStorage)
        {
            fileSystem.AssertNotNull("fileSystem");
            tempFileStorage.AssertNotNull("tempFileStorage");
            this.fileSystem = fileSystem;
            this.tempFileStorage = tempFileStorage;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Удаляет сохраненный файл по полному пути.
        /// </summary>
        /// <param name="path">Полный путь к файлу.</param>
        public void DeleteSavedFile(string path)
        {
            // This deletes the whole unique folder that holds the file, not just the file itself.
            path.AssertNotNull("path");
            this.tempFileStorage.DeleteUniqueFolderByFilePath(path);
        }

        /// <summary>
        /// Сохраняет содержимое документа в файл, удобный для просмотра пользователем.
        /// </summary>
        /// <param name="document">Документ.</param>
        /// <returns>Путь к сохраненному файлу.</returns>
        public string SaveAsFile(Document document)
        {
            document.AssertNotNull("document");
            // The descriptor supplies the file extension, so a document without one cannot be
            // saved.
            if (document.ViewDescriptor == null)
            {
                throw new ArgumentException("У документа не задано описание, как его отображать.");
            }

            // Each save gets a new unique folder, so the fixed file name never collides with an
            // earlier copy.
            var filePath = this.GenerateFilePath(document);
            this.CreateFileAndWriteData(filePath, document.GetRawData());

            return filePath;
        }
        #endregion

        #region Methods

        private void CreateFileAndWriteData(string filePath, byte[] data)
        {
            // The stream is disposed before the path is returned, so a viewer opening the file
            // does not meet a write lock.
            using (var stream = this.fileSystem.CreateFile(filePath))
            {
                stream.Write(data, 0, data.Length);
            }
        }

        private string CreateTempFolder()
        {
            return this.tempFileStorage.CreateUniqueFolder();
        }

        /// <summary>
        /// Генерирует путь к файлу.
        /// </summary>
        /// <param name="document">Документ.</param>
        /// <returns>Путь к файлу.</returns>
        private string GenerateFilePath(Document document)
        {
            // Example: FileExtension "PDF" becomes ".pdf", giving "Просмотр документа.pdf".
            var fileName = FileNameWithoutExtension + this.GetFileExtension(document);
            var uniqueFolder = this.CreateTempFolder();

            return Path.Combine(uniqueFolder, fileName);
        }

        /// <summary>
        /// Получает расширение файла для указанного документа.
        /// </summary>
        /// <param name="document">Документ.</param>
        /// <returns>Расширение файла.</returns>
        private string GetFileExtension(Document document)
        {
            var extension = document.ViewDescriptor.FileExtension;
            // A blank extension yields an empty string, so the file is saved with no extension.
            return this.fileSystem.UnifyExtension(extension);
        }

        /// <summary>
        /// Имя файла без учета расширения.
        /// </summary>
        private const string FileNameWithoutExtension = "Просмотр документа";

        /// <summary>
        /// Средства для работы с файловой системой.
        /// </summary>
        private readonly IFileSystem fileSystem;

        /// <summary>
        /// Хранилище временных файлов.
        /// </summary>
        private readonly ITempFileStorage tempFileStorage;

        #endregion
    }
}
