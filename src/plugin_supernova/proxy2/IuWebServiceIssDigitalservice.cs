using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using nfsetipos;

namespace plugin_supernova.proxy2
{
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("SharpDevelop", "4.4.1.9729-7196a277")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name=@"IuWebServiceIssDigitalbinding", Namespace=@"http://tempuri.org/")]
	public class IuWebServiceIssDigitalservice : System.Web.Services.Protocols.SoapHttpClientProtocol {
		
		public IuWebServiceIssDigitalservice() : base() {
			this.Url = @"http://203.0.113.10/nfe/snissdigitalsvc.dll/soap/IuWebServiceIssDigital";
		}
		
		[System.Web.Services.Protocols.SoapRpcMethodAttribute(@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital#RecepcionarLoteRps", RequestNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital", ResponseNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital")]
		[return: System.Xml.Serialization.SoapElementAttribute("return")]
		public string RecepcionarLoteRps(string Value) {
			object[] results = base.Invoke("RecepcionarLoteRps", new object[] {
						Value});
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BeginRecepcionarLoteRps(string Value, System.AsyncCallback callback, object asyncState) {
			return base.BeginInvoke("RecepcionarLoteRps", new object[] {
						Value}, callback, asyncState);
		}
		
		public string EndRecepcionarLoteRps(System.IAsyncResult asyncResult) {
			object[] results = base.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		[System.Web.Services.Protocols.SoapRpcMethodAttribute(@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital#RecepcionarLoteRpsSincrono", RequestNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital", ResponseNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital")]
		[return: System.Xml.Serialization.SoapElementAttribute("return")]
		public string RecepcionarLoteRpsSincrono(string Value) {
			object[] results = base.Invoke("RecepcionarLoteRpsSincrono", new object[] {
						Value});
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BeginRecepcionarLoteRpsSincrono(string Value, System.AsyncCallback callback, object asyncState) {
			return base.BeginInvoke("RecepcionarLoteRpsSincrono", new object[] {
						Value}, callback, asyncState);
		}
		
		public string EndRecepcionarLoteRpsSincrono(System.IAsyncResult asyncResult) {
			object[] results = base.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		[System.Web.Services.Protocols.SoapRpcMethodAttribute(@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital#GerarNfse", RequestNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital", ResponseNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital")]
		[return: System.Xml.Serialization.SoapElementAttribute("return")]
		public string GerarNfse(string Value) {
			object[] results = base.Invoke("GerarNfse", new object[] {
						Value});
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BeginGerarNfse(string Value, System.AsyncCallback callback, object asyncState) {
			return base.BeginInvoke("GerarNfse", new object[] {
						Value}, callback, asyncState);
		}
		
		public string EndGerarNfse(System.IAsyncResult asyncResult) {
			object[] results = base.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		[System.Web.Services.Protocols.SoapRpcMethodAttribute(@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital#CancelarNfse", RequestNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital", ResponseNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital")]
		[return: System.Xml.Serialization.SoapElementAttribute("return")]
		public string CancelarNfse(string Value) {
			object[] results = base.Invoke("CancelarNfse", new object[] {
						Value});
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BeginCancelarNfse(string Value, System.AsyncCallback callback, object asyncState) {
			return base.BeginInvoke("CancelarNfse", new object[] {
						Value}, callback, asyncState);
		}
		
		public string EndCancelarNfse(System.IAsyncResult asyncResult) {
			object[] results = base.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		[System.Web.Services.Protocols.SoapRpcMethodAttribute(@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital#SubstituirNfse", RequestNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital", ResponseNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital")]
		[return: System.Xml.Serialization.SoapElementAttribute("return")]
		public string SubstituirNfse(string Value) {
			object[] results = base.Invoke("SubstituirNfse", new object[] {
						Value});
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BeginSubstituirNfse(string Value, System.AsyncCallback callback, object asyncState) {
			return base.BeginInvoke("SubstituirNfse", new object[] {
						Value}, callback, asyncState);
		}
		
		public string EndSubstituirNfse(System.IAsyncResult asyncResult) {
			object[] results = base.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		[System.Web.Services.Protocols.SoapRpcMethodAttribute(@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital#ConsultarLoteRps", RequestNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital", ResponseNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital")]
		[return: System.Xml.Serialization.SoapElementAttribute("return")]
		public string ConsultarLoteRps(string Value) {
			object[] results = base.Invoke("ConsultarLoteRps", new object[] {
						Value});
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BeginConsultarLoteRps(string Value, System.AsyncCallback callback, object asyncState) {
			return base.BeginInvoke("ConsultarLoteRps", new object[] {
						Value}, callback, asyncState);
		}
		
		public string EndConsultarLoteRps(System.IAsyncResult asyncResult) {
			object[] results = base.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		[System.Web.Services.Protocols.SoapRpcMethodAttribute(@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital#ConsultarNfsePorRps", RequestNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital", ResponseNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital")]
		[return: System.Xml.Serialization.SoapElementAttribute("return")]
		public string ConsultarNfsePorRps(string Value) {
			object[] results = base.Invoke("ConsultarNfsePorRps", new object[] {
						Value});
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BeginConsultarNfsePorRps(string Value, System.AsyncCallback callback, object asyncState) {
			return base.BeginInvoke("ConsultarNfsePorRps", new object[] {
						Value}, callback, asyncState);
		}
		
		public string EndConsultarNfsePorRps(System.IAsyncResult asyncResult) {
			object[] results = base.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		[System.Web.Services.Protocols.SoapRpcMethodAttribute(@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital#ConsultarNfseServicoPrestado", RequestNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital", ResponseNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital")]
		[return: System.Xml.Serialization.SoapElementAttribute("return")]
		public string ConsultarNfseServicoPrestado(string Value) {
			object[] results = base.Invoke("ConsultarNfseServicoPrestado", new object[] {
						Value});
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BeginConsultarNfseServicoPrestado(string Value, System.AsyncCallback callback, object asyncState) {
			return base.BeginInvoke("ConsultarNfseServicoPrestado", new object[] {
						Value}, callback, asyncState);
		}
		
		public string EndConsultarNfseServicoPrestado(System.IAsyncResult asyncResult) {
			object[] results = base.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		[System.Web.Services.Protocols.SoapRpcMethodAttribute(@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital#ConsultarNfseServicoTomado", RequestNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital", ResponseNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital")]
		[return: System.Xml.Serialization.SoapElementAttribute("return")]
		public string ConsultarNfseServicoTomado(string Value) {
			object[] results = base.Invoke("ConsultarNfseServicoTomado", new object[] {
						Value});
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BeginConsultarNfseServicoTomado(string Value, System.AsyncCallback callback, object asyncState) {
			return base.BeginInvoke("ConsultarNfseServicoTomado", new object[] {
						Value}, callback, asyncState);
		}
		
		public string EndConsultarNfseServicoTomado(System.IAsyncResult asyncResult) {
			object[] results = base.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		[System.Web.Services.Protocols.SoapRpcMethodAttribute(@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital#ConsultarNfseFaixa", RequestNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital", ResponseNamespace=@"urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital")]
		[return: System.Xml.Serialization.SoapElementAttribute("return")]
		public string ConsultarNfseFaixa(string Value) {
			object[] results = base.Invoke("ConsultarNfseFaixa", new object[] {
						Value});
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BeginConsultarNfseFaixa(string Value, System.AsyncCallback callback, object asyncState) {
			return base.BeginInvoke("ConsultarNfseFaixa", new object[] {
						Value}, callback, asyncState);
		}
		
		public string EndConsultarNfseFaixa(System.IAsyncResult asyncResult) {
			object[] results = base.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
	}
	
	
}
