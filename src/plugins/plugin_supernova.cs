/*
 * Sends RPS lots and queries lot status against a municipal ISS SOAP service. Each operation
 * checks the caller's credentials and converts the caller's request into the provider's request
 * type using the conversion methods of this partial class. It then serializes the request to XML,
 * signs it when a certificate is given, validates it against the provider schema and posts it
 * through a generated proxy. The raw reply is patched as text, deserialized into the provider's
 * reply type, converted back into the caller's type and serialized again into the ref string
 * resposta. In BeltaroEnviarLoteRps and BeltaroConsultarLoteRps a failed service call becomes the
 * fixed error reply from XMLErro instead of an exception.
 */
using System;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using nfsecomum;
using nfsetipos;
using nfse_supernova;
using proxy_supernova;

namespace plugins 
{
	public partial class plugin_supernova : IPluginSolucao
	{
		/// <summary>
		/// Production and homologation get the same endpoint, so the environment is told apart only
		/// by the Ambiente value carried inside each request, not by the URL.
		/// </summary>
		public void RetornaURLs(ref string producao, ref string homologacao)
		{
			
			producao = "http://issonline.MUNICIPIO.UF.gov.br:8080/nfe/SNIssDigitalSVC.dll/soap/IuWebServiceIssDigital";
			homologacao = producao;
		}

		/// <summary>
		/// Reports the short VERSAONOVA tag; log lines use the longer VERSAO text instead.
		/// </summary>
		public void Versao(ref string versao)
		{
			versao = VERSAONOVA;
		}

    	/// <summary>
    	/// Sends a lot of RPS and returns the converted reply in resposta. The steps run in a fixed
    	/// order: conversion, serialization, text edits on the serialized XML, loading into an
    	/// XmlDocument, signing, validation and sending. A non-null result from VerificaCredenciais
    	/// ends the call at once, and that error XML is the answer.
    	/// </summary>
    	public void BeltaroEnviarLoteRps(BeltaroEnviarLoteRpsEnvio envio, string url, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, ref string resposta)
		{
			Log.WriteLine("plugin_supernova BeltaroEnviarLoteRps " + VERSAO);

			resposta = VerificaCredenciais("EnviarLoteRps", envio.Credenciais);

			if (resposta != null)
				return;

			// The conversion pads each RPS number to five digits; the Rps Id edit below builds its
			// replacement from that padded number.
			nfse_supernova.EnviarLoteRpsEnvio envioconv = ConverteEnviarLoteRpsEnvio(envio);
			
			// The serialized request is read back whole and decoded as UTF-8, so the edits below
			// can work on plain text. 512000 is only the initial capacity; the stream grows beyond
			// it when needed.
			System.IO.Stream memory = new System.IO.MemoryStream(512000);
			System.Xml.Serialization.XmlSerializer serializar = new System.Xml.Serialization.XmlSerializer(typeof(nfse_supernova.EnviarLoteRpsEnvio));

			serializar.Serialize(memory, envioconv);
			memory.Seek(0, System.IO.SeekOrigin.Begin);
			byte[] b = new byte[memory.Length];
			memory.Read(b, 0, (int)memory.Length);
			string xmlString = System.Text.Encoding.UTF8.GetString(b);
			Log.WriteLine("ENVIO convertido\r\n" + xmlString);

            //Atualiza xml antes de enviar
            //ATENÇÃO TODA ESSA MANIPULAÇÃO TEM QUE SER FEITA ANTES DE MONTAR O XMLDOCUMENT e assinar

            xmlString = xmlString.Replace("<LoteRps Id=\"lote:", "<LoteRps Id=\"");
            //mesmo que é derrubado na conversao da assinatura (Gerar novamente o IDRPS)
            xmlString = xmlString.Replace("<InfDeclaracaoPrestacaoServico>", "<InfDeclaracaoPrestacaoServico Id=\"" + envioconv.LoteRps.NumeroLote + "\">");
            // mesmo que eh nominado errado na classe de conversão
            xmlString = xmlString.Replace(" <Rps Id=\"rps:" + envio.ComplementoRps[0].IdentificacaoRps.Numero,
                                          "<Rps Id=\"" + envioconv.LoteRps.NumeroLote + envioconv.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero);


            // Worked example of the three edits above, with NumeroLote 15 and a caller RPS number
            // 7 that the conversion padded to 00007. The LoteRps Id loses its lote: prefix. Every
            // InfDeclaracaoPrestacaoServico opening tag gains Id="15". An Rps Id that starts rps:7
            // now starts 1500007. Only the first RPS Id is rewritten, because both the search and
            // the replacement use element 0.
            Log.WriteLine("ENVIO alterado3\r\n" + xmlString);

            // The document that is signed and sent is built from the edited string, so any edit to
            // xmlString after this line would not reach it.
            XmlDocument docNode2 = new XmlDocument();
			docNode2.LoadXml(xmlString);
            
            // Without a certificate the request goes out unsigned. The same certificate also
            // serves as the TLS client certificate for https URLs below.
            if (certificado != null)
            {
                // Each Rps is signed first, keyed by its Id attribute, and then the whole LoteRps.
                // The lot signature is therefore computed over a document that already holds the
                // RPS signatures.
                AssinadorXml.AssinaXML(certificado, "Rps", "Id", "InfDeclaracaoPrestacaoServico", ref docNode2);

                AssinadorXml.AssinaXML(certificado, "LoteRps", "Id", null, ref docNode2);
            }
            // xmlString is refreshed from the document so that the signatures are part of what is
            // logged and sent.
            xmlString = docNode2.OuterXml;

			Log.WriteLine("ENVIO assinado\r\n" + xmlString);
            
            ValidadorXml.ValidaXML(NAMESPACE, "nfse_supernova.xsd", docNode2);

            // This value is always replaced before the edits after the try, either by the service
            // reply or by XMLErro.
            string retorno = "";
			try
			{
			
			// The URL decides which proxy class is used. Only URLs containing this fragment use
			// proxy_supernova; every other URL goes through proxy_supernova2.
			if (url.Contains("ouropreto.mg")){


				// The client certificate is attached only for https URLs. With an http URL the
				// request carries no certificate, even when one was given.
				IuWebServiceIssDigitalservice envioWS = new proxy_supernova.IuWebServiceIssDigitalservice();
				envioWS.Url = url;
				if (url.StartsWith("https"))
					envioWS.ClientCertificates.Add(certificado);
                // Expect100Continue is a process-wide ServicePointManager setting. Turning it off
                // here affects every later HttpWebRequest in the process, not only this call.
                System.Net.ServicePointManager.Expect100Continue = false;

                retorno = envioWS.RecepcionarLoteRps(xmlString);


			} else {


				// This branch repeats the steps above with the proxy_supernova2 type.
				proxy_supernova2.IuWebServiceIssDigitalservice envioWS = new proxy_supernova2.IuWebServiceIssDigitalservice();
				envioWS.Url = url;
				if (url.StartsWith("https"))
					envioWS.ClientCertificates.Add(certificado);
                System.Net.ServicePointManager.Expect100Continue = false;

                retorno = envioWS.RecepcionarLoteRps(xmlString);
			}


			}
			catch (Exception ex)
			{
				// Any exception from the proxy, including network errors and SOAP faults, is
				// logged and replaced by the fixed error reply for this operation.
				Log.WriteLine("ERRO acesso a prefeitura\r\n" + ex);
				retorno = XMLErro("EnviarLoteRps");
			}

            // Every colon followed by a double quote loses the quote, so abc:"def becomes abc:def.
            // This is a plain text replace over the whole reply.
            retorno = retorno.Replace(":\"", ":");

            // The log shows the reply after the edit above, not exactly as received.
            Log.WriteLine("RESPOSTA\r\n" + retorno);
            
            // The reply text is encoded back to UTF-8 bytes and rewound so that XmlSerializer
            // reads it from the start.
            memory = new System.IO.MemoryStream(512000);
			b = System.Text.Encoding.UTF8.GetBytes(retorno);
			memory.Write(b, 0, b.Length);
			memory.Seek(0, System.IO.SeekOrigin.Begin);

			System.Xml.Serialization.XmlSerializer serializar2 = new System.Xml.Serialization.XmlSerializer(typeof(nfse_supernova.EnviarLoteRpsResposta));

			// XmlSerializer throws InvalidOperationException when the reply does not fit the
			// provider reply type. Nothing here catches it.
			nfse_supernova.EnviarLoteRpsResposta respConv = (nfse_supernova.EnviarLoteRpsResposta)serializar2.Deserialize(memory);

			nfsetipos.EnviarLoteRpsResposta resp = ConverteEnviarLoteRpsResposta(respConv);

			// A new serializer for the caller's reply type writes the converted object, and the
			// bytes are decoded as UTF-8 into resposta.
			memory = new System.IO.MemoryStream(512000);
			serializar = new System.Xml.Serialization.XmlSerializer(typeof(nfsetipos.EnviarLoteRpsResposta));
			serializar.Serialize(memory, resp);
			memory.Seek(0, System.IO.SeekOrigin.Begin);
			b = new byte[memory.Length];
			memory.Read(b, 0, (int)memory.Length);

			resposta = System.Text.Encoding.UTF8.GetString(b);
		}
                
		/// <summary>
		/// Synchronous variant. The lot is sent with RecepcionarLoteRpsSincrono, and the reply,
		/// which already holds the issued note or the errors, is returned as a
		/// ConsultarLoteRpsResposta. This path makes no Id edits and has no try/catch, so proxy
		/// exceptions reach the caller. Only proxy_supernova is used.
		/// </summary>
		public void BeltaroEnviarLoteRpsSincrono(BeltaroEnviarLoteRpsEnvio envio, string url, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta)
		{
			Log.WriteLine("plugin_supernova BeltaroEnviarLoteRpsSincrono " + VERSAO);

			// A credential failure answers with a ConsultarLoteRpsResposta root, the same reply
			// type this method returns.
			resposta = VerificaCredenciais("ConsultarLoteRps", envio.Credenciais);

			if (resposta != null)
				return;

			nfse_supernova.EnviarLoteRpsEnvio envioconv = ConverteEnviarLoteRpsEnvio(envio);
			
			System.IO.Stream memory = new System.IO.MemoryStream(512000);
			System.Xml.Serialization.XmlSerializer serializar = new System.Xml.Serialization.XmlSerializer(typeof(nfse_supernova.EnviarLoteRpsEnvio));

			serializar.Serialize(memory, envioconv);
			memory.Seek(0, System.IO.SeekOrigin.Begin);
			byte[] b = new byte[memory.Length];
			memory.Read(b, 0, (int)memory.Length);
			string xmlString = System.Text.Encoding.UTF8.GetString(b);

			// Every occurrence is renamed, so both the opening and the closing root tag become
			// EnviarLoteRpsSincronoEnvio. This must happen before LoadXml and signing so that the
			// signed document carries the new root.
			xmlString = xmlString.Replace("EnviarLoteRpsEnvio","EnviarLoteRpsSincronoEnvio");
			
			Log.WriteLine("ENVIO convertido\r\n" + xmlString);
			
			XmlDocument docNode2 = new XmlDocument();
			docNode2.LoadXml(xmlString);

            if (certificado != null)
            {
                AssinadorXml.AssinaXML(certificado, "Rps", "Id", "InfDeclaracaoPrestacaoServico", ref docNode2);

                AssinadorXml.AssinaXML(certificado, "LoteRps", "Id", null, ref docNode2);
            }
            xmlString = docNode2.OuterXml;

            Log.WriteLine("ENVIO assinado\r\n" + xmlString);

            ValidadorXml.ValidaXML(NAMESPACE, "nfse_supernova.xsd", docNode2);

			// No proxy is chosen by URL here; every URL goes through proxy_supernova.
			IuWebServiceIssDigitalservice envioWS = new proxy_supernova.IuWebServiceIssDigitalservice();
			envioWS.Url = url;

			if (url.StartsWith("https"))
				envioWS.ClientCertificates.Add(certificado);
            System.Net.ServicePointManager.Expect100Continue = false;

            string retorno = envioWS.RecepcionarLoteRpsSincrono(xmlString);

			Log.WriteLine("RESPOSTA\r\n" + retorno);
			
			// Some replies put Rps directly under DeclaracaoPrestacaoServico. Wrapping its
			// contents in InfDeclaracaoPrestacaoServico gives the nesting that the conversion
			// reads. The Contains check keeps a reply that is already wrapped from being wrapped
			// twice.
			if (retorno.Contains("<DeclaracaoPrestacaoServico><Rps"))
			{
				retorno = retorno.Replace("<DeclaracaoPrestacaoServico>", "<DeclaracaoPrestacaoServico><InfDeclaracaoPrestacaoServico>");
				retorno = retorno.Replace("</DeclaracaoPrestacaoServico>", "</InfDeclaracaoPrestacaoServico></DeclaracaoPrestacaoServico>");
			}

			memory = new System.IO.MemoryStream(512000);
			b = System.Text.Encoding.UTF8.GetBytes(retorno);
			memory.Write(b, 0, b.Length);
			memory.Seek(0, System.IO.SeekOrigin.Begin);

			System.Xml.Serialization.XmlSerializer serializar2 = new System.Xml.Serialization.XmlSerializer(typeof(nfse_supernova.EnviarLoteRpsSincronoResposta));

			nfse_supernova.EnviarLoteRpsSincronoResposta respConv = (nfse_supernova.EnviarLoteRpsSincronoResposta)serializar2.Deserialize(memory);

			// Situacao becomes 3 when the reply holds an error list and 4 when it holds the issued
			// note.
			nfsetipos.ConsultarLoteRpsResposta resp = ConverteEnviarLoteRpsSincronoResposta(respConv);

			memory = new System.IO.MemoryStream(512000);
			serializar = new System.Xml.Serialization.XmlSerializer(typeof(nfsetipos.ConsultarLoteRpsResposta));
			serializar.Serialize(memory, resp);
			memory.Seek(0, System.IO.SeekOrigin.Begin);
			b = new byte[memory.Length];
			memory.Read(b, 0, (int)memory.Length);

			resposta = System.Text.Encoding.UTF8.GetString(b);
        }

		/// <summary>
		/// Queries a lot by protocol. The request is not signed; it is validated against the
		/// provider schema and sent through proxy_supernova. Patching, deserialization and
		/// conversion of the reply run inside a try, and any failure there is answered with raw XML
		/// instead of a re-serialized object.
		/// </summary>
		public void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio, string url, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_supernova BeltaroConsultarLoteRps " + VERSAO);

            resposta = VerificaCredenciais("ConsultarLoteRps", envio.Credenciais);

            if (resposta != null)
                return;

            // The conversion copies the user name into FraseSecreta and the password into Senha of
            // the provider request.
            nfse_supernova.ConsultarLoteRpsEnvio envioconv = ConverteConsultarLoteRpsEnvio(envio);
			
			System.IO.Stream memory = new System.IO.MemoryStream(512000);
			System.Xml.Serialization.XmlSerializer serializar = new System.Xml.Serialization.XmlSerializer(typeof(nfse_supernova.ConsultarLoteRpsEnvio));

			serializar.Serialize(memory, envioconv);
			memory.Seek(0, System.IO.SeekOrigin.Begin);
			byte[] b = new byte[memory.Length];
			memory.Read(b, 0, (int)memory.Length);
			string xmlString = System.Text.Encoding.UTF8.GetString(b);
			Log.WriteLine("ENVIO convertido\r\n" + xmlString);
			

			XmlDocument docNode2 = new XmlDocument();
			docNode2.LoadXml(xmlString);
			ValidadorXml.ValidaXML(NAMESPACE, "nfse_supernova.xsd", docNode2);

			IuWebServiceIssDigitalservice envioWS = new proxy_supernova.IuWebServiceIssDigitalservice();
			envioWS.Url = url;

			if (url.StartsWith("https"))
				envioWS.ClientCertificates.Add(certificado);
            System.Net.ServicePointManager.Expect100Continue = false;

            string retorno = "";
			
			try
			{
				retorno = envioWS.ConsultarLoteRps(xmlString);
			}
			catch (Exception ex)
			{
				Log.WriteLine("ERRO acesso a prefeitura\r\n" + ex);
				retorno = XMLErro("ConsultarLoteRps");
			}

            Log.WriteLine("RESPOSTA\r\n" + retorno);
			
			try
			{
				// LetraAmbiente gives T for h and P for anything else. ConverteResposta uses that
				// letter to strip the environment prefix from note numbers before deserialization.
				retorno = ConverteResposta(retorno, LetraAmbiente(envio.Ambiente), "ConsultarLoteRpsResposta");

				Log.WriteLine("RESPOSTA xml alterado\r\n" + retorno);

				memory = new System.IO.MemoryStream(512000);
				b = System.Text.Encoding.UTF8.GetBytes(retorno);
				memory.Write(b, 0, b.Length);
				memory.Seek(0, System.IO.SeekOrigin.Begin);

				System.Xml.Serialization.XmlSerializer serializar2 = new System.Xml.Serialization.XmlSerializer(typeof(nfse_supernova.ConsultarLoteRpsResposta));

				nfse_supernova.ConsultarLoteRpsResposta respConv = (nfse_supernova.ConsultarLoteRpsResposta)serializar2.Deserialize(memory);

				nfsetipos.ConsultarLoteRpsResposta resp = ConverteConsultarLoteRpsResposta(respConv);

				memory = new System.IO.MemoryStream(512000);
				serializar = new System.Xml.Serialization.XmlSerializer(typeof(nfsetipos.ConsultarLoteRpsResposta));
				serializar.Serialize(memory, resp);
				memory.Seek(0, System.IO.SeekOrigin.Begin);
				b = new byte[memory.Length];
				memory.Read(b, 0, (int)memory.Length);

				resposta = System.Text.Encoding.UTF8.GetString(b);
			}
			catch
			{
				// This catch covers failures in ConverteResposta, deserialization and conversion.
				// A reply that carries a Situacao element is answered with the generic access
				// error. Any other reply is treated as a lot still in processing and answered with
				// a fixed Situacao 2 reply that asks the caller to query again.
				if (retorno.Contains("<Situacao>"))
				{
					retorno = XMLErro("ConsultarLoteRps");
				}
				else
					retorno = "<ConsultarLoteRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Situacao>2</Situacao><ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo><Mensagem>Nota em Processamento</Mensagem><Correcao>Realizar operação ConsultaLote</Correcao></MensagemRetorno></ListaMensagemRetorno></ConsultarLoteRpsResposta>";
				// On this path resposta holds XML that never went through the caller's serializer.
				resposta = retorno;
			}
        }
    }
}
