/*
 * Declares the abstractions the logic layer uses to show documents and reach the disk. They cover
 * viewers created per view descriptor, a check on forbidden file extensions, file access rooted in
 * an application data folder, and a temporary store of unique folders. Program registers
 * implementations for every one except the viewer itself.
 */
using System.IO;
using Lantevan.Lss.Contracts;
using Lantevan.Lss.Logic.Documents;

namespace Lantevan.Lss.Logic.DocumentView
{
    public interface IDocumentViewer
    {
        void Display(Document document);
    }

    public interface IDocumentViewerFactory
    {
        IDocumentViewer Create(ViewDescriptor viewDescriptor);
    }

    public interface IFileExtensionChecker
    {
        bool IsForbidden(string fileExtension);
    }

    public interface IFileSystem
    {
        string LssLocalAppDataFolder { get; }

        void CreateDirectory(string directoryPath);

        Stream CreateFile(string filePath);

        void DeleteDirectory(string path);

        byte[] ReadApplicationFolderFile(string fileName);

        string UnifyExtension(string originalExtension);
    }

    public interface ITempFileStorage
    {
        /// <summary>
        /// Program.Main calls this once, before the web host opens, so no request is active while
        /// it runs.
        /// </summary>
        void Clear();

        string CreateUniqueFolder();

        void DeleteUniqueFolderByFilePath(string path);
    }
}
