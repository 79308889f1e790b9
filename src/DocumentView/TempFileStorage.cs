namespace Lantevan.Lss.Logic.Implementation.DocumentView
{
    using System;
    using System.IO;

    using Common.Extensions;
    using Logic.DocumentView;

    /// <summary>
    /// Работа с хранилищем временных файлов.
    /// </summary>
    public sealed class TempFileStorage : ITempFileStorage
    {
        #region Constructors

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="fileSystem">Средство для работы с файловой системой.</param>
        public TempFileStorage(IFileSystem fileSystem)
        {
            fileSystem.AssertNotNull("fileSystem");
            this.fileSystem = fileSystem;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Возвращает расположение папки, содержащей временные файлы.
        /// </summary>
        public string BaseFolder
        {
            get { return Path.Combine(this.fileSystem.LssLocalAppDataFolder, TempFolderName); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Очищает временные файлы.
        /// </summary>
        public void Clear()
        {
            // The folder is recreated after deletion, so BaseFolder exists after Clear even if it
            // was absent before.
            this.fileSystem.DeleteDirectory(this.BaseFolder);
            this.fileSystem.CreateDirectory(this.BaseFolder);
        }

        /// <summary>
        /// Создает уникальную папку в основной папке с временными файлами.
        /// </summary>
        /// <returns>Путь к уникальной папке.</returns>
        public string CreateUniqueFolder()
        {
            var uniqueFolderPath = this.GenerateUniqueFolderPath();
            // Directory.CreateDirectory also creates the base folder if it is missing.
            this.fileSystem.CreateDirectory(uniqueFolderPath);

            return uniqueFolderPath;
        }

        /// <summary>
        /// Удаляет уникальную папку по полному пути указанному к ней указанному.
        /// </summary>
        /// <param name="path">Полный путь к файлу.</param>
        public void DeleteUniqueFolderByFilePath(string path)
        {
            path.AssertNotNull("path");
            var directory = Path.GetDirectoryName(path);

            // Only folders strictly below BaseFolder may be deleted; BaseFolder itself is refused
            // because its length is not greater.
            if (!this.IsSubDirectoryOfBaseFolder(directory))
            {
                throw new InvalidOperationException(string.Format(ErrorOnDeleteTemplate, path));
            }

            this.fileSystem.DeleteDirectory(directory);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Генерирует имя для уникальной папки.
        /// </summary>
        /// <returns>Комбинация цифр и букв.</returns>
        private static string CreateUniqueFolderName()
        {
            // The "N" format gives 32 hex digits without dashes, for example
            // 0f8fad5bd9cb469fa16570867728950e.
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Генерирует путь для уникальной папки.
        /// </summary>
        /// <returns>Путь.</returns>
        private string GenerateUniqueFolderPath()
        {
            var uniqueFolderName = CreateUniqueFolderName();
            var uniqueFolder = Path.Combine(this.BaseFolder, uniqueFolderName);

            return uniqueFolder;
        }

        /// <summary>
        /// Проверяет, что текущая папка является подпапкой папки с временными файлами.
        /// </summary>
        /// <param name="directory">Папка.</param>
        /// <returns>true - если проверка пройдена.</returns>
        private bool IsSubDirectoryOfBaseFolder(string directory)
        {
            // The comparison is a plain ordinal prefix match on the path string, so the path must
            // be spelled the same way as BaseFolder.
            return directory.StartsWith(this.BaseFolder) &&
                   (directory.Length > this.BaseFolder.Length);
        }

        /// <summary>
        /// Имя папки, содержащей временные файлы.
        /// </summary>
        private const string TempFolderName = "Temp";

        /// <summary>
        /// Шаблон сообщения об ошибке при удалении файла.
        /// </summary>
        private const string ErrorOnDeleteTemplate = "Невозможно удалить файл {0} из хранилища временных файлов, т.к. он находится в недопустимом месте.";

        /// <summary>
        /// Средство для работы с файловой системой.
        /// </summary>
        private readonly IFileSystem fileSystem;

        #endregion
    }
}
