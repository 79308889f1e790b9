/*
 * Authorizes an operation on a document by showing the user a window chosen by the document's
 * runtime type. The constructor builds a visitor and registers one handler per document type, each
 * resolved once from the container. Authorize checks that the document is not null and that its
 * type has a registration. It then dispatches to that handler, whose result or exception goes
 * straight back to the caller.
 */
using System;
using Lantevan.Lss.Common.Extensions;
using Lantevan.Lss.Common.Patterns.Visitors;
using Lantevan.Lss.Logic.Authorization;
using Lantevan.Lss.Logic.Documents;
using Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers;
using Lantevan.Lss.Logic.Implementation.Authorization.VisualAuthorizerHandlers.Base;

namespace Lantevan.Lss.Logic.Implementation.Authorization
{
	/// <summary>
	/// Визуальная авторизация действий пользователя с использованием пользовательского интерфейса.
	/// 
	/// Данный класс предоставляет возможность визуальной авторизации действий пользователя, а также построения
	/// визуальных форм отображения в зависимости от типа визуализируемого документа.
	/// </summary>
	public sealed class VisualAuthorizer : IAuthorizer
	{
		private readonly DIContainer container;
		readonly IFuncVisitor<Document, AuthorizationInfo> visitor;

		public VisualAuthorizer(DIContainer container)
		{
			this.container = container;
			visitor = VisitorFactory.For<Document, AuthorizationInfo>();
			// Handlers must be registered here, before any Authorize call, because until then the
			// visitor has nothing to dispatch to.
			RegisterHandlers();
		}

		public AuthorizationInfo Authorize(Document document)
		{
			document.AssertNotNull("document");
			ValidateHasHandler(document);
			return visitor.Visit(document);
		}

		/// <summary>
		/// The constraint ties each handler to its document type. The lambda captures the resolved
		/// handler instance and reuses it for every later document of that type.
		/// </summary>
		void Register<TDocument, TVisualHandler>()
			where TDocument : Document
			where TVisualHandler : VisualAuthorizerHandler<TDocument>
		{
			var visualHandler = container.Resolve<TVisualHandler>();
			visitor.Register<TDocument>(x => visualHandler.Handle(x));
		}

		void RegisterHandlers()
		{
			Register<Implementation.Documents.DocumentToSign, SignVisualHandler>();
			Register<global::Lss.Logic.Implementation.Documents.DocumentToEncrypt, EncryptVisualHandler>();
			Register<global::Lss.Logic.Implementation.Documents.DocumentToVerifySign, VerifySignVisualHandler>();
			Register<global::Lss.Logic.Implementation.Documents.DocumentToDecrypt, DecryptVisualHandler>();
			Register<Implementation.Documents.DocumentToSignAndEncrypt, SignAndEncryptVisualHandler>();
			Register<global::Lss.Logic.Implementation.Documents.DocumentToDecryptAndVerify, DecryptAndVerifyVisualHandler>();
			Register<Implementation.Documents.CertificateRequestDocument, CertificateRequestVisualHandler>();
			Register<Implementation.Documents.SpecialSign01Document, SpecialSign01VisualHandler>();
			Register<Implementation.Documents.DocumentToSignXml, SignXmlVisualHandler>();
			Register<Implementation.Documents.DocumentToVerifySignedXml, VerifySignedXmlVisualHandler>();
		}

		/// <summary>
		/// Fails early with a message naming the document's type, rather than letting the visitor
		/// run without a match.
		/// </summary>
		void ValidateHasHandler(Document document)
		{
			if (visitor.HasRegistrationFor(document))
			{
				return;
			}
			throw new InvalidOperationException(
				string.Format("Для типа документа c типом \"{0}\" не зарегистрирован обработчик.", document.GetType().Name));
		}
	}
}
