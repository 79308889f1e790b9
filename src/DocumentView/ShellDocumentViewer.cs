/*
 * Shows a document by saving it to a file through DocumentWorkspace and opening that file with the
 * shell on a thread-pool thread. After 1.5 seconds, if the started process is still running, the
 * thread waits for it to exit and then deletes the file. If the process has already exited, the
 * file stays. Errors before queuing are logged and rethrown. Errors on the background thread are
 * only logged.
 */
using System;
using System.Diagnostics;
using System.Threading;

using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Logic.DocumentView;

using NLog;

namespace Lantevan.Lss.Logic.Implementation.DocumentView
{
    /// <summary>
    /// Отображение документов через окно проводника.
    /// </summary>
    public sealed class ShellDocumentViewer : IDocumentViewer
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly DocumentWorkspace documentWorkspace;
        /// <summary>
        /// This pause decides whether the opened application is tracked long enough to delete its
        /// file.
        /// </summary>
        private readonly TimeSpan isProcessStillWorkingDetectionTimeout = TimeSpan.FromSeconds(1.5);

        public ShellDocumentViewer(DocumentWorkspace documentWorkspace)
        {
            documentWorkspace.AssertNotNull("documentViewStorage");
            this.documentWorkspace = documentWorkspace;
        }

        /// <summary>
        /// Отображает документ.
        /// </summary>
        /// <param name="document">Документ.</param>
        public void Display(Logic.Documents.Document document)
        {
            document.AssertNotNull("document");

            // Checked before anything is written to disk.
            if (document.ViewDescriptor == null)
            {
                throw new ArgumentException("У документа не задано описание, как его отображать.");
            }

            try
            {
                string fileName = documentWorkspace.SaveAsFile(document);
                // Returns at once. The caller never waits for the viewer or sees its errors.
                DisplayFileAsync(fileName);
            }
            catch (Exception e)
            {
                logger.Error(e);
                throw;
            }
        }

        private void DeleteFile(string fileName)
        {
            try
            {
                documentWorkspace.DeleteSavedFile(fileName);
            }
            catch (Exception e)
            {
                logger.Error("Не удалось удалить файл " + fileName);
                logger.Error(e);
            }
        }

        /// <summary>
        /// Отображает файл в потоке из пула потоков.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        private void DisplayFileAsync(string fileName)
        {
            ThreadPool.QueueUserWorkItem(DisplayFileByShell, fileName);
        }

        private void DisplayFileByShell(object fileNameParam)
        {
            string fileName = (string)fileNameParam;
            try
            {
                // If the shell hands the file to an already running application, no process may be
                // associated with this object. HasExited then throws, the catch logs it, and the
                // file is left in place.
                using (Process process = StartProcess(fileName))
                {
                    if (IsProcessStillWorking(process))
                    {
                        // Deletion happens only after a tracked process exits. A process that
                        // ended within the timeout leaves the file on disk.
                        process.WaitForExit();
                        DeleteFile(fileName);
                    }
                }
            }
            catch (Exception err)
            {
                logger.Error(err);
            }
        }

        private bool IsProcessStillWorking(Process process)
        {
            // Blocks the pool thread for the whole timeout.
            Thread.Sleep(isProcessStillWorkingDetectionTimeout);
            return !process.HasExited;
        }

        private Process StartProcess(string fileName)
        {
            // The file name itself is the target, so the associated application opens it.
            // ErrorDialog shows the system error dialog if it cannot be opened.
            var startInfo = new ProcessStartInfo(fileName) { ErrorDialog = true };
            var process = new Process { StartInfo = startInfo };
            process.Start();

            return process;
        }
    }
}
