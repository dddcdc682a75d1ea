using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace EvbeDex.ZallaLio.RelayServer.ZallaLioServerSvc
{
	/// <summary>
	/// SOAP client of a partner server's Services/svcServerAdmin.asmx (the web interface's server
	/// administration service).
	/// </summary>
	[WebServiceBinding(Name = "svcServerAdminSoap", Namespace = "http://tempuri.org/")]
	public class svcServerAdmin : SoapHttpClientProtocol
	{
		[SoapDocumentMethod("http://tempuri.org/GetSpoolMessageCount", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public MessageCountResult GetSpoolMessageCount(string AuthUserName, string AuthPassword)
		{
			object[] results = Invoke("GetSpoolMessageCount", new object[] { AuthUserName, AuthPassword });
			return (MessageCountResult)results[0];
		}
	}
}
