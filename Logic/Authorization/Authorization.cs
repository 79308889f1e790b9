using Lantevan.Lss.Logic.Documents;

namespace Lantevan.Lss.Logic.Authorization
{
    /// <summary>
    /// Авторизует операцию над документом; при отказе бросает OperationCanceledException.
    /// </summary>
    public interface IAuthorizer
    {
        AuthorizationInfo Authorize(Document document);
    }

    public interface IAuthorizerFactory
    {
        IAuthorizer CreateAuthorizer(Document document);
    }
}
