/*
 * Replaces the error handling of a WCF web endpoint so that an exception escaping an operation
 * becomes an HTTP 500 reply. The reply body is the exception message as a JSON string. The
 * behavior installs one handler, which builds the fault message, marks it as JSON, and sets the
 * status, content type and CORS origin header. A body writer emits the text as a root element
 * typed string, which the JSON encoder writes as a bare string.
 */
using System;
using System.Net;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace Lantevan.Lss.Service
{
    /// <summary>
    /// Веб-поведение, которое отвечает на исключение операции HTTP-ошибкой; тело ответа — его
    /// сообщение строкой JSON.
    /// </summary>
    public sealed class ErrorMessageBehavior : WebHttpBehavior
    {
        protected override void AddServerErrorHandlers(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // Clearing first leaves this handler as the only one, so the default web error
            // handling never shapes the reply.
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Clear();
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new ErrorMessageHandler());
        }

        private sealed class ErrorMessageHandler : IErrorHandler
        {
            public bool HandleError(Exception error)
            {
                // Returning true marks the error as handled, so WCF does not abort the session or
                // instance context because of it.
                return true;
            }

            public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
            {
                fault = Message.CreateMessage(version, null, new TextBodyWriter(error.Message));
                fault.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Json));
                var response = new HttpResponseMessageProperty { StatusCode = HttpStatusCode.InternalServerError };
                response.Headers[HttpResponseHeader.ContentType] = "application/json; charset=utf-8";
                // The origin header is added here too, so a browser page can read the error text
                // under CORS.
                LssService.AllowOrigin(response.Headers);
                fault.Properties.Add(HttpResponseMessageProperty.Name, response);
            }
        }

        private sealed class TextBodyWriter : BodyWriter
        {
            private readonly string text;

            /// <summary>
            /// Passing true marks the body as buffered, so it may be written more than once.
            /// </summary>
            public TextBodyWriter(string text) : base(true)
            {
                this.text = text;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement("root");
                writer.WriteAttributeString("type", "string");
                writer.WriteString(text);
                writer.WriteEndElement();
            }
        }
    }
}
