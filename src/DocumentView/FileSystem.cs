namespace Lantevan.Lss.Logic.Implementation.DocumentView
{
    using System;
    using System.IO;
    using System.Reflection;

    using Common.Extensions;
    using Logic.DocumentView;

    /// <summary>
    /// Чтение и запись в файловой системе.
    /// </summary>
    public sealed class FileSystem : IFileSystem
    {
        /// <summary>
        /// Символ точки.
        /// </summary>
        private const string DotSymbol = ".";

        static private readonly Assembly assembly = typeof(FileSystem).Assembly;
        static private readonly string localAppDataFolder =
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        #region Public Properties

        /// <summary>
        /// Возвращает расположение папки LocalApplicationData для LSS.
        /// </summary>
        public string LssLocalAppDataFolder
        {
            get
            {
                // Example: the local AppData folder, then the company name, then the product name
                // from this assembly's attributes, joined by backslashes.
                return string.Format("{0}\\{1}\\{2}",
                                     localAppDataFolder,
                                     assembly.GetCompanyName(),
                                     assembly.GetProductName());
            }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Возвращает путь к папке приложения.
        /// </summary>
        private string ApplicationFolder
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Создает каталог по указанному пути.
        /// </summary>
        /// <param name="directoryPath">Путь каталога.</param>
        public void CreateDirectory(string directoryPath)
        {
            Directory.CreateDirectory(directoryPath);
        }

        /// <summary>
        /// Создает или заменяет файл в указанном пути.
        /// </summary>
        /// <param name="filePath">Путь к файлу.</param>
        /// <returns>Файл.</returns>
        public Stream CreateFile(string filePath)
        {
            // File.Create truncates an existing file at that path.
            return File.Create(filePath);
        }

        /// <summary>
        /// Удаляет каталог по указанному пути и при указании
        /// удаляет все каталоги и файлы в указанном каталоге.
        /// </summary>
        /// <param name="path">Путь удаляемого каталога.</param>
        public void DeleteDirectory(string path)
        {
            // A missing folder is ignored, so deleting twice does not throw.
            if (Directory.Exists(path))
            {
                // The delete is recursive, so everything under the path is removed.
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Читает из папки приложения файл по указанному имени.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        /// <returns>Файл.</returns>
        public byte[] ReadApplicationFolderFile(string fileName)
        {
            var fullFilePath = Path.Combine(this.ApplicationFolder, fileName);

            return File.ReadAllBytes(fullFilePath);
        }

        /// <summary>
        /// Унифицирует расширение файла.
        /// </summary>
        /// <param name="originalExtension">Исходное расширение файла.</param>
        /// <returns>Унифицированное расширение файла.</returns>
        public string UnifyExtension(string originalExtension)
        {
            // Null, empty or whitespace-only input gives an empty extension rather than a lone
            // dot.
            if (originalExtension.IsNullOrWhiteSpace())
            {
                return string.Empty;
            }

            var extension = Unify(originalExtension.Trim());
            return extension.ToLower();
        }

        /// <summary>
        /// Унифицирует расширение.
        /// </summary>
        /// <param name="extension">Расширение.</param>
        /// <returns>Унифицированное расширение.</returns>
        private static string Unify(string extension)
        {
            // Examples: "pdf" gives ".pdf", ".PDF" stays ".PDF" until lowered, and "a.b.txt" gives
            // ".txt".
            return !extension.Contains(DotSymbol)
                       ? DotSymbol + extension
                       : Path.GetExtension(extension);
        }

        #endregion
    }
}
