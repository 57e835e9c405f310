// Stand-in for what Mono's WebHttpBehavior lacks: it picks a REST operation by the URI alone, reads a
// wrapped request body as if it had one member, and sends a WebFaultException as an internal error.
// This subclass chooses the operation by HTTP method and UriTemplate, binds wrapped XML and JSON bodies
// member by member, and sends a WebFaultException's detail with its status code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Xml;

namespace FlightsServiceLib
{
    public class MonoWebHttpBehavior : WebHttpBehavior
    {
        protected override WebHttpDispatchOperationSelector GetOperationSelector(ServiceEndpoint endpoint)
        {
            return new MethodOperationSelector(endpoint);
        }

        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operation, ServiceEndpoint endpoint)
        {
            WebInvokeAttribute invoke = operation.Behaviors.Find<WebInvokeAttribute>();
            if (invoke == null || invoke.BodyStyle != WebMessageBodyStyle.WrappedRequest)
            {
                return base.GetRequestDispatchFormatter(operation, endpoint);
            }
            return new WrappedRequestFormatter(operation, new UriTemplate(invoke.UriTemplate), endpoint.Address.Uri, GetQueryStringConverter(operation));
        }

        protected override void AddServerErrorHandlers(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            base.AddServerErrorHandlers(endpoint, endpointDispatcher);
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new WebFaultErrorHandler());
        }

        // Chooses the operation whose HTTP method and UriTemplate fit, literal segments before variables
        private class MethodOperationSelector : WebHttpDispatchOperationSelector
        {
            private readonly Uri baseAddress;
            private readonly List<Tuple<string, UriTemplate, string>> operations = new List<Tuple<string, UriTemplate, string>>();

            public MethodOperationSelector(ServiceEndpoint endpoint) : base(endpoint)
            {
                baseAddress = endpoint.Address.Uri;
                foreach (OperationDescription operation in endpoint.Contract.Operations)
                {
                    WebGetAttribute get = operation.Behaviors.Find<WebGetAttribute>();
                    WebInvokeAttribute invoke = operation.Behaviors.Find<WebInvokeAttribute>();
                    operations.Add(Tuple.Create(get != null ? "GET" : invoke.Method,
                        new UriTemplate(get != null ? get.UriTemplate : invoke.UriTemplate), operation.Name));
                }
                operations = operations.OrderBy(operation => operation.Item2.PathSegmentVariableNames.Count).ToList();
            }

            protected override string SelectOperation(ref Message message, out bool uriMatched)
            {
                string method = ((HttpRequestMessageProperty)message.Properties[HttpRequestMessageProperty.Name]).Method;
                uriMatched = false;
                foreach (Tuple<string, UriTemplate, string> operation in operations)
                {
                    if (operation.Item2.Match(baseAddress, message.Headers.To) != null)
                    {
                        uriMatched = true;
                        if (operation.Item1 == method)
                        {
                            return operation.Item3;
                        }
                    }
                }
                return "";
            }
        }

        // Binds each parameter from its UriTemplate variable or from the body member of its name
        private class WrappedRequestFormatter : IDispatchMessageFormatter
        {
            private readonly OperationDescription operation;
            private readonly UriTemplate template;
            private readonly Uri baseAddress;
            private readonly QueryStringConverter converter;

            public WrappedRequestFormatter(OperationDescription operation, UriTemplate template, Uri baseAddress, QueryStringConverter converter)
            {
                this.operation = operation;
                this.template = template;
                this.baseAddress = baseAddress;
                this.converter = converter;
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                UriTemplateMatch match = template.Match(baseAddress, message.Headers.To);
                Dictionary<string, string> members = new Dictionary<string, string>();
                if (!message.IsEmpty)
                {
                    // The wrapper element, or the root element that a JSON body is read as
                    XmlDictionaryReader reader = message.GetReaderAtBodyContents();
                    reader.ReadStartElement();
                    while (reader.MoveToContent() == XmlNodeType.Element)
                    {
                        members[reader.LocalName] = reader.ReadElementContentAsString();
                    }
                }

                foreach (MessagePartDescription part in operation.Messages[0].Body.Parts)
                {
                    string value = match.BoundVariables[part.Name];
                    if (value == null && !members.TryGetValue(part.Name, out value))
                    {
                        parameters[part.Index] = part.Type.IsValueType ? Activator.CreateInstance(part.Type) : null;
                    }
                    else
                    {
                        parameters[part.Index] = converter.ConvertStringToValue(value, part.Type);
                    }
                }
            }

            /// <summary>
            /// Only DeserializeRequest does any work here; SerializeReply throws
            /// NotSupportedException on every call.
            /// </summary>
            public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
            {
                throw new NotSupportedException();
            }
        }

        // Sends a WebFaultException's detail, serialized, with its status code
        private class WebFaultErrorHandler : IErrorHandler
        {
            public bool HandleError(Exception error)
            {
                return false;
            }

            public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
            {
                Type type = error.GetType();
                if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(WebFaultException<>))
                {
                    return;
                }

                object detail = type.GetProperty("Detail").GetValue(error, null);
                fault = Message.CreateMessage(version, null, detail, new DataContractSerializer(type.GetGenericArguments()[0]));
                fault.Properties[WebBodyFormatMessageProperty.Name] = new WebBodyFormatMessageProperty(WebContentFormat.Xml);
                HttpResponseMessageProperty response = new HttpResponseMessageProperty();
                response.StatusCode = (HttpStatusCode)type.GetProperty("StatusCode").GetValue(error, null);
                response.Headers[HttpResponseHeader.ContentType] = "application/xml; charset=utf-8";
                fault.Properties[HttpResponseMessageProperty.Name] = response;
            }
        }
    }
}
