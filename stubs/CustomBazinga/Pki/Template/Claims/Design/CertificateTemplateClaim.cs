// Stand-in for Lantevan.CustomBazinga.Pki.Template.Claims.Design.CertificateTemplateClaim (the
// maker's PKI library, not available): the base of certificate template claims.
namespace Lantevan.CustomBazinga.Pki.Template.Claims.Design
{
    /// <summary>
    /// Требование шаблона сертификата.
    /// </summary>
    public abstract class CertificateTemplateClaim
    {
    }
}
