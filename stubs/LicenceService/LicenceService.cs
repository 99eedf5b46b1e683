// Stand-in for the maker's licence web service (its Web References webtel and brasatia) and the client
// libraries around it (PGL, EX_POST_ACTIVITY, UDL, ActivityRecorder), which are not to be had. It always
// refuses: no token passes, no partial licence is found, no registration or registered year comes back.
using System;
using System.Net;
using System.Web.Services.Protocols;

namespace WindowsApplication1.webtel
{
    public class AuthHeader : SoapHeader
    {
        public string UserName;
    }

    [System.Web.Services.WebServiceBinding(Name = "Service1Soap", Namespace = "http://tempuri.org/")]
    public class Service1 : SoapHttpClientProtocol
    {
        public AuthHeader AuthHeaderValue;
    }
}

namespace WindowsApplication1.brasatia
{
    public class AuthHeader : SoapHeader
    {
        public string UserName;
        public string Password;
    }

    public class todo
    {
        public string RegistrationId;
    }

    public class ActData
    {
    }

    [System.Web.Services.WebServiceBinding(Name = "Service1Soap", Namespace = "http://tempuri.org/")]
    public class Service1 : SoapHttpClientProtocol
    {
        public AuthHeader AuthHeaderValue;

        public todo checkCD(string cdKey) { return null; }

        public ActData WEBTELACTDATA(string cdKey, string regId) { throw Refused(); }

        public void RecordActivity(string pan, string name, short status) { throw Refused(); }

        internal static WebException Refused()
        {
            return new WebException("The licence service refused the request.", WebExceptionStatus.ProtocolError);
        }
    }
}

namespace WindowsApplication1
{
    public static class ActivityRecorder
    {
        public static void Record(brasatia.Service1 service, string pan, string name, short status)
        {
            service.RecordActivity(pan, name, status);
        }
    }
}

namespace PGL
{
    public class POST_ACTIVITY
    {
        public void getAuthString(string product, WindowsApplication1.webtel.AuthHeader auth) { auth.UserName = product; }

        public void setAuthHeaderValue(WindowsApplication1.webtel.Service1 service, WindowsApplication1.webtel.AuthHeader auth)
        {
            service.AuthHeaderValue = auth;
        }

        public bool ichecktoken(WindowsApplication1.webtel.Service1 service, string serial, string hash) { return false; }
    }
}

namespace EX_POST_ACTIVITY
{
    public class POST_ACTIVITY
    {
        public void getAuthString(string product, WindowsApplication1.webtel.AuthHeader auth) { auth.UserName = product; }
    }
}

namespace UDL
{
    public class update_data
    {
        public bool isPartail_Local_HTML(WindowsApplication1.webtel.Service1 service, string serial) { return false; }
    }
}
