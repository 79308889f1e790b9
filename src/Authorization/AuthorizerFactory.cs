/*
 * Chooses the authorizer for a document. Documents flagged to bypass visualization get the bypass
 * authorizer and all others get the visual one; each is resolved from the DI container on every
 * call.
 */
using Lantevan.Lss.Logic.Authorization;
using Lantevan.Lss.Logic.Documents;

namespace Lantevan.Lss.Logic.Implementation.Authorization
{
    public sealed class AuthorizerFactory : IAuthorizerFactory
    {
        private readonly DIContainer container;

        public AuthorizerFactory(DIContainer container)
        {
            this.container = container;
        }

        public IAuthorizer CreateAuthorizer(Document document)
        {
            if (document.ByPassVisualization)
            {
                return container.Resolve<ByPassAuthorizer>();
            }

            return container.Resolve<VisualAuthorizer>();
        }
    }
}
