// Stand-in for System.ServiceModel.Web.WebFaultException<T>, which Mono's System.ServiceModel.Web
// lacks at run time: a fault with a detail and the HTTP status code that MonoWebHttpBehavior sends.
using System.Net;
using System.ServiceModel;

namespace System.ServiceModel.Web
{
    public class WebFaultException<T> : FaultException<T>
    {
        public WebFaultException(T detail, HttpStatusCode statusCode) : base(detail)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; private set; }
    }
}
