// Stand-in for Lantevan.CustomBazinga.Pki.Template.CertificateTemplate (the maker's PKI library,
// not available): a named set of claims for a certificate request.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.CustomBazinga.Pki.Template.Claims.Design;

namespace Lantevan.CustomBazinga.Pki.Template
{
    /// <summary>
    /// Шаблон сертификата.
    /// </summary>
    public sealed class CertificateTemplate
    {
        private readonly List<CertificateTemplateClaim> claims;

        /// <summary>
        /// Создает шаблон.
        /// </summary>
        /// <param name="name">Имя шаблона (попадает в запрос).</param>
        /// <param name="displayName">Отображаемое имя.</param>
        /// <param name="claims">Требования шаблона.</param>
        /// <exception cref="ArgumentNullException">Параметр не задан.</exception>
        public CertificateTemplate(string name, string displayName, List<CertificateTemplateClaim> claims)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (claims == null)
            {
                throw new ArgumentNullException("claims");
            }

            Name = name;
            DisplayName = displayName;
            this.claims = new List<CertificateTemplateClaim>(claims);
        }

        /// <summary>
        /// Имя шаблона.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Отображаемое имя шаблона.
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Возвращает требование шаблона заданного типа.
        /// </summary>
        /// <exception cref="InvalidOperationException">В шаблоне нет такого требования.</exception>
        public T GetClaim<T>() where T : CertificateTemplateClaim
        {
            var claim = claims.OfType<T>().FirstOrDefault();
            if (claim == null)
            {
                throw new InvalidOperationException(string.Format(
                    "В шаблоне \"{0}\" нет требования {1}.", Name, typeof(T).Name));
            }
            return claim;
        }
    }
}
