using System.IO;
using System.Xml;
using System.Xml.Linq;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.DocumentView;

namespace Lantevan.Lss.Logic.Implementation.Configurations
{
	/// <summary>
	/// Загрузчик конфигурации лицензирования.
	/// </summary>
	public sealed class LicenseConfigurationLoader
	{
		private const string LicenseConfigFileName = "LicenseConfiguration.xml";
		private readonly IFileSystem fileSystem;

		/// <summary>
		/// Создает экземпляр объекта <see cref="LicenseConfigurationLoader" />.
		/// </summary>
		/// <param name="fileSystem">Файловая система.</param>
		/// <exception cref="System.ArgumentNullException">Параметр не задан.</exception>
		public LicenseConfigurationLoader(IFileSystem fileSystem)
		{
			fileSystem.AssertNotNull("fileSystem");
			this.fileSystem = fileSystem;
		}

		/// <summary>
		/// Загружает конфигурацию лицензирования.
		/// </summary>
		/// <returns>Конфигурация лицензирования.</returns>
		public LicenseConfiguration Load()
		{
			// The bytes are read through IFileSystem, not by path, so that reads go through the
			// same abstraction the signature checker uses.
			var configData = fileSystem.ReadApplicationFolderFile(LicenseConfigFileName);

			using (var stream = new MemoryStream(configData))
			using (var reader = XmlReader.Create(stream))
			{
				// XElement.Load reads the whole document before the streams are disposed, so the
				// returned configuration does not depend on them.
				var config = XElement.Load(reader);
				return new LicenseConfiguration(config);
			}
		}
	}
}
