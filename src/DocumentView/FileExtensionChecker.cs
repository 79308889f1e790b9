/*
 * Tests an extension against the configured forbidden list. Both sides go through the same
 * UnifyExtension first, so the comparison does not depend on how each side was written.
 */
using System.Collections.Generic;
using System.Linq;

using Lantevan.Lss.Logic.DocumentView;

namespace Lantevan.Lss.Logic.Implementation.DocumentView
{
    public class FileExtensionChecker : IFileExtensionChecker
    {
        private readonly IAppSettings appSettings;

        private readonly IFileSystem fileSystem;

        public FileExtensionChecker(IAppSettings appSettings, IFileSystem fileSystem)
        {
            this.appSettings = appSettings;
            this.fileSystem = fileSystem;
        }

        public bool IsForbidden(string fileExtension)
        {
            var unifyFileExtension = fileSystem.UnifyExtension(fileExtension);
            // The forbidden list is re-read and normalised on every call, so changes to the
            // settings take effect immediately.
            return this.GetForbiddenUnifiedExtensions().Contains(unifyFileExtension);
        }

        private IEnumerable<string> GetForbiddenUnifiedExtensions()
        {
            return this.appSettings.ForbiddenExtensions.Select(fileSystem.UnifyExtension);
        }
    }
}
