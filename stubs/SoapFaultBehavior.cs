// Stand-in for what Mono's WCF lacks on the SOAP side: it turns every exception into a generic
// "internal error" fault. This behavior sends a FaultException to the client as a fault with its message.
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace FlightsServiceLib
{
    public class SoapFaultBehavior : IServiceBehavior, IErrorHandler
    {
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
            Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public bool HandleError(Exception error)
        {
            return false;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            // Mono's FaultException has no fault code; BasicHttpBinding speaks SOAP 1.1, whose code is Client
            FaultException faultException = error as FaultException;
            if (faultException != null)
            {
                FaultCode code = new FaultCode("Client", "http://schemas.xmlsoap.org/soap/envelope/");
                fault = Message.CreateMessage(version, MessageFault.CreateFault(code, faultException.Reason), faultException.Action);
                // SOAP 1.1 without addressing carries no Action header, which Mono would add
                fault.Headers.Action = null;
            }
        }
    }
}
