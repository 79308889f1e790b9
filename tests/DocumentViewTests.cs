/*
 * Tests the file helpers used for viewing documents: normalising an extension, reading the
 * forbidden extensions from settings, and limiting which folders the temporary storage will
 * delete. Each test builds a real FileSystem, so the storage test creates and removes actual
 * directories under the temporary folder.
 */
using System;
using System.IO;
using Lantevan.Lss.Logic.Implementation;
using Lantevan.Lss.Logic.Implementation.Cryptography;
using Lantevan.Lss.Logic.Implementation.DocumentView;
using Lss.Logic.Implementation;
using Xunit;

namespace Lss.Tests
{
    public class DocumentViewTests
    {
        [Theory]
        [InlineData("pdf", ".pdf")]
        [InlineData(" .PDF ", ".pdf")]
        [InlineData("report.final.TXT", ".txt")]
        [InlineData("  ", "")]
        public void FileSystemUnifiesExtensions(string extension, string expected)
        {
            Assert.Equal(expected, new FileSystem().UnifyExtension(extension));
        }

        [Theory]
        [InlineData("EXE", true)]
        [InlineData("bat", true)]
        [InlineData("pdf", false)]
        public void ForbiddenExtensionsComeFromTheSettings(string extension, bool forbidden)
        {
            var checker = new FileExtensionChecker(new AppSettings(new CertificateStore(new CertificateVerifier())), new FileSystem());

            Assert.Equal(forbidden, checker.IsForbidden(extension));
        }

        [Fact]
        public void TempFileStorageDeletesOnlyItsOwnFolders()
        {
            var storage = new TempFileStorage(new FileSystem());
            // Deleting by the path of a file inside a unique folder removes the whole folder.
            string folder = storage.CreateUniqueFolder();
            string file = Path.Combine(folder, "document.pdf");
            File.WriteAllText(file, "data");

            storage.DeleteUniqueFolderByFilePath(file);

            Assert.False(Directory.Exists(folder));
            // A path directly inside BaseFolder, or in a folder outside the storage, must be
            // refused rather than have its parent folder deleted.
            Assert.Throws<InvalidOperationException>(() => storage.DeleteUniqueFolderByFilePath(Path.Combine(storage.BaseFolder, "file.pdf")));
            Assert.Throws<InvalidOperationException>(() => storage.DeleteUniqueFolderByFilePath(Path.Combine(Path.GetTempPath(), "x", "file.pdf")));
        }
    }
}
