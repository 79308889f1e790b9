/*
 * Picks a viewer for a document. Extensions forbidden by IFileExtensionChecker get a
 * ForbiddenDocumentViewer. Anything else, including a null descriptor, gets a ShellDocumentViewer
 * resolved from the DI container.
 */
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Contracts;
using Lantevan.Lss.Logic.DocumentView;

namespace Lantevan.Lss.Logic.Implementation.DocumentView
{
    /// <summary>
    /// Фабрика для создания <see cref="IDocumentViewer"/>.
    /// </summary>
    public sealed class DocumentViewerFactory : IDocumentViewerFactory
    {
        private readonly IFileExtensionChecker checker;

        private readonly DIContainer container;

        public DocumentViewerFactory(IFileExtensionChecker checker, DIContainer container)
        {
            checker.AssertNotNull("checker");
            container.AssertNotNull("container");

            this.checker = checker;
            this.container = container;
        }

        /// <summary>
        /// Создает <see cref="IDocumentViewer"/> в зависимости от того, запрещен ли документ по расширению.
        /// </summary>
        /// <param name="viewDescriptor">Описание просмотра.</param>
        /// <returns>Просмотрщик.</returns>
        public IDocumentViewer Create(ViewDescriptor viewDescriptor)
        {
            if (!IsForbidden(viewDescriptor))
            {
                // Resolving through the container supplies the viewer's DocumentWorkspace
                // dependency.
                IDocumentViewer viewer = container.Resolve<ShellDocumentViewer>();
                return viewer;
            }

            // Created directly, with no container involvement.
            return new ForbiddenDocumentViewer();
        }

        private bool IsForbidden(ViewDescriptor viewDescriptor)
        {
            if (viewDescriptor == null)
            {
                // A missing descriptor counts as allowed, so it takes the shell viewer path.
                return false;
            }

            return checker.IsForbidden(viewDescriptor.FileExtension);
        }
    }
}
