/*
 * Holds the conversion and helper code behind the plugin's operations, plus the note query by RPS,
 * the note query by number and the cancellation. Request conversions map the caller's nfsetipos
 * types to the provider's nfse_supernova types; every request except the cancellation also copies
 * the credentials into the provider's Prestador block. Reply conversions map provider types back,
 * and ConverteNfse is shared by every reply that carries a note. ConverteResposta patches raw
 * reply text so that it deserializes, and LetraAmbiente supplies the environment letter that
 * requests prefix to note numbers and replies strip off. The protocolo field is instance state
 * written during each lot reply conversion.
 */
using System;

using nfsecomum;
using nfsetipos;
using nfse_supernova;
using proxy_supernova;

using System.Xml;
using System.Security.Cryptography.X509Certificates;



namespace plugins
{
	partial class plugin_supernova
	{
		/// <summary>
		/// Returned by Versao.
		/// </summary>
		private const string VERSAONOVA = "5";
		/// <summary>
		/// Appended to the first log line of each operation.
		/// </summary>
		private const string VERSAO = "v5 28/08/2017";

		/// <summary>
		/// Passed to ValidadorXml together with the provider schema file. The XMLErro replies
		/// declare the same namespace.
		/// </summary>
		private const string NAMESPACE = "http://www.abrasf.org.br/nfse.xsd";


		/// <summary>
		/// This field is set by ConverteEnviarLoteRpsResposta from the reply it converts, so an
		/// error list in a reply that carries a Protocolo is skipped.
		/// </summary>
		string protocolo;

        /// <summary>
        /// Looks up the note issued for one RPS. The steps are: credential check, conversion,
        /// serialization, schema check of the request, and an unsigned call to ConsultarNfsePorRps.
        /// The reply is then patched by ConverteResposta, checked against the schema a second time,
        /// deserialized and converted. Only the service call is guarded, so errors in patching,
        /// validation or deserialization propagate to the caller.
        /// </summary>
        public void BeltaroConsultarNfseRps(BeltaroConsultarNfseRpsEnvio envio, string url, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, ref string resposta)
        {

            Log.WriteLine("plugin_supernova BeltaroConsultarNfseRps " + VERSAO);

			resposta = VerificaCredenciais("ConsultarNfseRps", envio.Credenciais);

            if (resposta != null)
                return;


            // The RPS number is left-padded to five characters, the same width
            // ConverteEnviarLoteRpsEnvio gives it when the lot is sent.
            nfse_supernova.ConsultarNfseRpsEnvio envioconv = ConverteConsultarNfseRpsEnvio(envio);
			
			
			// This is the same serialize, rewind, read and decode sequence used by every operation
			// to get the request as UTF-8 text.
			System.IO.Stream memory = new System.IO.MemoryStream(512000);
			System.Xml.Serialization.XmlSerializer serializar = new System.Xml.Serialization.XmlSerializer(typeof(nfse_supernova.ConsultarNfseRpsEnvio));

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

			// The certificate is used only as a TLS client certificate, and only for https URLs;
			// this request is not signed.
			if (url.StartsWith("https"))
				envioWS.ClientCertificates.Add(certificado);
            // Process-wide setting; see the note in BeltaroEnviarLoteRps.
            System.Net.ServicePointManager.Expect100Continue = false;

            string retorno = "";

			try
			{
				retorno = envioWS.ConsultarNfsePorRps(xmlString);
			}
			catch (Exception ex)
			{
				Log.WriteLine("ERRO acesso a prefeitura\r\n" + ex);
				// The generic error reply also goes through ConverteResposta and the reply
				// validation below.
				retorno = XMLErro("ConsultarNfseRps");
			}

            Log.WriteLine("RESPOSTA\r\n" + retorno);
			
			// ConsultarNfseRpsResposta is not one of the two replies that keep ListaNfse, so any
			// ListaNfse tags are removed and the CompNfse sits directly under the reply root.
			retorno = ConverteResposta(retorno, LetraAmbiente(envio.Ambiente), "ConsultarNfseRpsResposta");
                        
			Log.WriteLine("RESPOSTA xml alterado\r\n" + retorno);

			// The patched reply goes through the same schema check as the request before it is
			// deserialized.
			docNode2 = new XmlDocument();
			docNode2.LoadXml(retorno);
			ValidadorXml.ValidaXML(NAMESPACE, "nfse_supernova.xsd", docNode2);

			memory = new System.IO.MemoryStream(512000);
			b = System.Text.Encoding.UTF8.GetBytes(retorno);
			memory.Write(b, 0, b.Length);
			memory.Seek(0, System.IO.SeekOrigin.Begin);

			System.Xml.Serialization.XmlSerializer serializar2 = new System.Xml.Serialization.XmlSerializer(typeof(nfse_supernova.ConsultarNfseRpsResposta));

			// The Item of the deserialized reply is either an error list or a single CompNfse;
			// ConverteConsultarNfseRpsResposta handles those two types.
			nfse_supernova.ConsultarNfseRpsResposta respConv = (nfse_supernova.ConsultarNfseRpsResposta)serializar2.Deserialize(memory);

			nfsetipos.ConsultarNfseRpsResposta resp = ConverteConsultarNfseRpsResposta(respConv);

			memory = new System.IO.MemoryStream(512000);
			serializar = new System.Xml.Serialization.XmlSerializer(typeof(nfsetipos.ConsultarNfseRpsResposta));
			serializar.Serialize(memory, resp);
			memory.Seek(0, System.IO.SeekOrigin.Begin);
			b = new byte[memory.Length];
			memory.Read(b, 0, (int)memory.Length);

			resposta = System.Text.Encoding.UTF8.GetString(b);
			Log.WriteLine("RESPOSTA convertida\r\n" + retorno);
		}

		/// <summary>
		/// Maps the caller's environment code to the provider's letter: "h" gives "T", and every
		/// other value, including null, gives "P".
		/// </summary>
		private string LetraAmbiente(string psAmbiente)
		{
			return (psAmbiente=="h"? "T" : "P");
		}

		/// <summary>
		/// Queries one note by number through the provider's range operation. NumeroNfseInicial and
		/// NumeroNfseFinal are both overwritten with the same environment-prefixed number, so the
		/// range always covers a single note. In the reply, the first Numero element loses its
		/// leading character before ConverteResposta runs.
		/// </summary>
		public void BeltaroConsultarNfse(BeltaroConsultarNfseEnvio envio, string url, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, ref string resposta)
        {
            Log.WriteLine("plugin_supernova BeltaroConsultarNfse " + VERSAO);

			resposta = VerificaCredenciais("ConsultarNfse", envio.Credenciais);

            if (resposta != null)
                return;


            // The conversion keeps only what follows the first seven characters of each range
            // bound.
            nfse_supernova.ConsultarNfseFaixaEnvio envioconv = ConverteConsultarNfseEnvio(envio);
			
			
			System.IO.Stream memory = new System.IO.MemoryStream(512000);
			System.Xml.Serialization.XmlSerializer serializar = new System.Xml.Serialization.XmlSerializer(typeof(nfse_supernova.ConsultarNfseFaixaEnvio));

			serializar.Serialize(memory, envioconv);
			memory.Seek(0, System.IO.SeekOrigin.Begin);
			byte[] b = new byte[memory.Length];
			memory.Read(b, 0, (int)memory.Length);
			string xmlString = System.Text.Encoding.UTF8.GetString(b);
			Log.WriteLine("ENVIO convertido\r\n" + xmlString);


			XmlDocument docNode2 = new XmlDocument();
			docNode2.LoadXml(xmlString);
			ValidadorXml.ValidaXML(NAMESPACE, "nfse_supernova.xsd", docNode2);
			// GetElementsByTagName matches by element name across the whole document, and only
			// item 0 of each list is used. If an element is missing, Item(0) is null and the edit
			// below throws.
			XmlNodeList nfseI = docNode2.GetElementsByTagName("NumeroNfseInicial");
			XmlNodeList nfseF = docNode2.GetElementsByTagName("NumeroNfseFinal");

			// The first character of the initial number is replaced by the environment letter.
			// Example: a caller number 123456700000042 arrives here as 00000042 and, for Ambiente
			// h, becomes T0000042. The final bound receives the same value.
			string nfse = LetraAmbiente(envio.Ambiente) + nfseI.Item(0).InnerText.Substring(1);
			nfseI.Item(0).InnerText = nfse;
			nfseF.Item(0).InnerText = nfse;

			// The edited document text is what gets sent, and the request was validated before
			// this edit.
			xmlString = docNode2.OuterXml;

			IuWebServiceIssDigitalservice envioWS = new proxy_supernova.IuWebServiceIssDigitalservice();
			envioWS.Url = url;

			if (url.StartsWith("https"))
				envioWS.ClientCertificates.Add(certificado);
            System.Net.ServicePointManager.Expect100Continue = false;

            string retorno = "";
			try
			{

			 retorno = envioWS.ConsultarNfseFaixa(xmlString);

			}
			catch (Exception ex)
			{
				Log.WriteLine("ERRO acesso a prefeitura\r\n" + ex);
				retorno = XMLErro("ConsultarNfseFaixa");
			}

            Log.WriteLine("RESPOSTA\r\n" + retorno);

			//Removendo T do numero da nota
			docNode2.LoadXml(retorno);
			// Only the first Numero element in document order loses its first character, so
			// T0000042 becomes 0000042. An error reply with no Numero element stays as it is. A
			// reply that is not well-formed makes LoadXml above throw, and no try covers it.
			XmlNodeList numeros = docNode2.GetElementsByTagName("Numero");
			if (numeros != null && numeros.Count > 0)
				numeros.Item(0).InnerText = numeros.Item(0).InnerText.Substring(1);
			retorno = docNode2.OuterXml;
			
			Log.WriteLine("RESPOSTA sem T\r\n" + retorno);


			// With ConsultarNfseResposta the ListaNfse tags are kept, because the range reply type
			// holds its notes in that list.
			retorno = ConverteResposta(retorno, LetraAmbiente(envio.Ambiente), "ConsultarNfseResposta");

			memory = new System.IO.MemoryStream(512000);
			b = System.Text.Encoding.UTF8.GetBytes(retorno);
			memory.Write(b, 0, b.Length);
			memory.Seek(0, System.IO.SeekOrigin.Begin);

			System.Xml.Serialization.XmlSerializer serializar2 = new System.Xml.Serialization.XmlSerializer(typeof(nfse_supernova.ConsultarNfseFaixaResposta));

			// The result is deserialized as the provider range reply, whose Item is an error list
			// or a note list.
			nfse_supernova.ConsultarNfseFaixaResposta respConv = (nfse_supernova.ConsultarNfseFaixaResposta)serializar2.Deserialize(memory);

			// Only the first note of the reply is carried into the caller's reply.
			nfsetipos.ConsultarNfseFaixaResposta resp = ConverteConsultarNfseResposta(respConv);

			memory = new System.IO.MemoryStream(512000);
			serializar = new System.Xml.Serialization.XmlSerializer(typeof(nfsetipos.ConsultarNfseFaixaResposta));
			serializar.Serialize(memory, resp);
			memory.Seek(0, System.IO.SeekOrigin.Begin);
			b = new byte[memory.Length];
			memory.Read(b, 0, (int)memory.Length);

			resposta = System.Text.Encoding.UTF8.GetString(b);
			Log.WriteLine("RESPOSTA convertida\r\n" + retorno);
        }

        /// <summary>
        /// Cancels a note. When a certificate is given, the request is signed on
        /// InfPedidoCancelamento, and it is then validated. The reply is not deserialized or
        /// converted; it is returned as text after two replacements.
        /// </summary>
        public void BeltaroCancelarNfse(BeltaroCancelarNfseEnvio envio, string url, System.Security.Cryptography.X509Certificates.X509Certificate2 certificado, ref string resposta)
        {
            
            Log.WriteLine("plugin_supernova BeltaroCancelarNfse " + VERSAO);

			resposta = VerificaCredenciais("CancelarNfse", envio.Credenciais);

            if (resposta != null)
                return;


            // The conversion drops the first seven characters of the caller's note number and,
            // unlike the other request conversions, copies no credentials.
            nfse_supernova.CancelarNfseEnvio envioconv = ConverteCancelarNfseEnvio(envio);
			
			
			System.IO.Stream memory = new System.IO.MemoryStream(512000);
			System.Xml.Serialization.XmlSerializer serializar = new System.Xml.Serialization.XmlSerializer(typeof(nfse_supernova.CancelarNfseEnvio));

			serializar.Serialize(memory, envioconv);
			memory.Seek(0, System.IO.SeekOrigin.Begin);
			byte[] b = new byte[memory.Length];
			memory.Read(b, 0, (int)memory.Length);
			string xmlString = System.Text.Encoding.UTF8.GetString(b);
			Log.WriteLine("ENVIO convertido\r\n" + xmlString);

			XmlDocument docNode2 = new XmlDocument();
			docNode2.LoadXml(xmlString);

            if (certificado != null)
            {
                // Only InfPedidoCancelamento is signed. xmlString is refreshed inside this branch
                // so that the signature is sent. Without a certificate, xmlString keeps the
                // serialized text, which has the same content as docNode2.
                AssinadorXml.AssinaXML(certificado, "InfPedidoCancelamento", "Id", null, ref docNode2);
                xmlString = docNode2.OuterXml;
            }

            Log.WriteLine("ENVIO assinado\r\n" + xmlString);

            ValidadorXml.ValidaXML(NAMESPACE, "nfse_supernova.xsd", docNode2);


			IuWebServiceIssDigitalservice envioWS = new proxy_supernova.IuWebServiceIssDigitalservice();
			envioWS.Url = url;

			if (url.StartsWith("https"))
				envioWS.ClientCertificates.Add(certificado);
			System.Net.ServicePointManager.Expect100Continue = false;

			string retorno = "";
			try
			{
				// A failed call is logged and replaced by XMLErro, and that reply then goes
				// through the same two replacements below.
				retorno = envioWS.CancelarNfse(xmlString);
			}
			catch (Exception ex)
			{
				Log.WriteLine("ERRO acesso a prefeitura\r\n" + ex);
				retorno = XMLErro("CancelarNfse");
			}

            //Removendo T do retorno antes de sair
			retorno = retorno.Replace("<NumeroNfse>" + LetraAmbiente(envio.Ambiente), "<NumeroNfse>0");
			// First, an environment letter right after <NumeroNfse> becomes 0, so
			// <NumeroNfse>T0000042 turns into <NumeroNfse>00000042. Then every NumeroNfse in the
			// text, in tags and in content alike, becomes Numero, so the element ends up named
			// Numero.
			retorno = retorno.Replace("NumeroNfse", "Numero");

            Log.WriteLine("RESPOSTA\r\n" + retorno);

			// resposta receives the provider reply as text, not an object serialized in the
			// caller's type.
			resposta = retorno;
        }
		#region Métodos

        /// <summary>
        /// Returns null when a credentials object exists and both Usuario and Senha contain
        /// something other than white space. Otherwise it returns an error reply whose root is the
        /// operation name plus Resposta, so CancelarNfse gives CancelarNfseResposta. Unlike
        /// XMLErro, this reply has no namespace and no Situacao. Callers treat any non-null result
        /// as the final answer.
        /// </summary>
        private string VerificaCredenciais(string operacao, nfsetipos.tcCredenciais credenciais)
		{
			if (credenciais != null && credenciais.Usuario != null && credenciais.Usuario.Trim().Length > 0 &&
				credenciais.Senha != null && credenciais.Senha.Trim().Length > 0)
				return null;
			else
				return "<"+ operacao + "Resposta><ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo><Mensagem>Credenciais nao informadas</Mensagem><Correcao>Informe credenciais: usuario/senha</Correcao></MensagemRetorno></ListaMensagemRetorno></" + operacao + "Resposta>";
		}


		/// <summary>
		/// Builds the provider lot request. The LoteRps fields are copied and versao is fixed to
		/// 2.01. ListaRps gets QuantidadeRps entries, each built from the caller RPS at the same
		/// index, so the caller list must hold at least QuantidadeRps items. Each RPS also receives
		/// the caller's credentials and an environment flag.
		/// </summary>
		public nfse_supernova.EnviarLoteRpsEnvio ConverteEnviarLoteRpsEnvio(nfsetipos.BeltaroEnviarLoteRpsEnvio orig)
		{
			nfse_supernova.EnviarLoteRpsEnvio dest = new nfse_supernova.EnviarLoteRpsEnvio();
            //===== LoteRps Operação ============================
            dest.LoteRps = new nfse_supernova.tcLoteRps();

            dest.LoteRps.Id = orig.EnviarLoteRpsEnvio.LoteRps.Id;
            dest.LoteRps.versao = "2.01";
			dest.LoteRps.NumeroLote = orig.EnviarLoteRpsEnvio.LoteRps.NumeroLote;
			dest.LoteRps.CpfCnpj = new nfse_supernova.tcCpfCnpj();
			// Any choice other than Cnpj maps to Cpf, here and in the other CpfCnpj conversions of
			// this class.
			dest.LoteRps.CpfCnpj.ItemElementName = (orig.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_supernova.ItemChoiceType.Cnpj : nfse_supernova.ItemChoiceType.Cpf);
			dest.LoteRps.CpfCnpj.Item = orig.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item;
			dest.LoteRps.InscricaoMunicipal = orig.EnviarLoteRpsEnvio.LoteRps.InscricaoMunicipal;
			dest.LoteRps.QuantidadeRps = orig.EnviarLoteRpsEnvio.LoteRps.QuantidadeRps;
			// The array length comes from QuantidadeRps, not from the length of the caller's list.
			dest.LoteRps.ListaRps = new nfse_supernova.tcDeclaracaoPrestacaoServico[dest.LoteRps.QuantidadeRps];

			//====== Sempre vai existir no minimo 1 RPS.
			for (int i = 0; i < dest.LoteRps.QuantidadeRps; ++i)
			{
				dest.LoteRps.ListaRps[i] = new nfse_supernova.tcDeclaracaoPrestacaoServico();
				dest.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico = new nfse_supernova.tcInfDeclaracaoPrestacaoServico();

				nfse_supernova.tcInfDeclaracaoPrestacaoServico dest_DPS = dest.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico;
				nfsetipos.tcInfDeclaracaoPrestacaoServico orig_DPS = orig.EnviarLoteRpsEnvio.LoteRps.ListaRps[i].InfDeclaracaoPrestacaoServico;

                dest_DPS.Rps = new nfse_supernova.tcInfRps();
				nfse_supernova.tcInfRps dest_rps = dest_DPS.Rps;
				nfsetipos.tcInfRps orig_rps = orig_DPS.Rps;

				dest_DPS.Competencia = orig_DPS.Competencia;
				dest_DPS.Servico = new nfse_supernova.tcDadosServico();
				nfse_supernova.tcDadosServico dest_DS = dest_DPS.Servico;
				nfsetipos.tcDadosServico orig_DS = orig_DPS.Servico;

				dest_rps.Id = orig_rps.Id;
				//Numero do RPS sem zeros a esquerda e completado ate 5 digitos:
				dest_rps.IdentificacaoRps = new nfse_supernova.tcIdentificacaoRps();
				// int.Parse drops leading zeros and throws FormatException on non-numeric text;
				// the loop then pads the number back to five digits. Example: "000123" becomes 123
				// and then "00123". A number with five or more digits gets no padding.
				int numDestRps = int.Parse(orig_rps.IdentificacaoRps.Numero);
				dest_rps.IdentificacaoRps.Numero = numDestRps.ToString();
				while (dest_rps.IdentificacaoRps.Numero.Length < 5)
				{
					dest_rps.IdentificacaoRps.Numero = "0" + dest_rps.IdentificacaoRps.Numero;
				}

				dest_rps.IdentificacaoRps.Serie = orig_rps.IdentificacaoRps.Serie;
				dest_rps.IdentificacaoRps.Tipo = orig_rps.IdentificacaoRps.Tipo;
				dest_rps.DataEmissao = orig_rps.DataEmissao;
				//1 = Normal 2 = Cancelada
                dest_rps.Status = orig_rps.Status;
				// A substituted-RPS reference is never sent to the provider.
				dest_rps.RpsSubstituido = null;

				// The Specified flags travel with their values, so optional fields are serialized
				// only when the caller marked them as present.
				dest_DPS.RegimeEspecialTributacaoSpecified = orig_DPS.RegimeEspecialTributacaoSpecified;
				dest_DPS.RegimeEspecialTributacao = orig_DPS.RegimeEspecialTributacao;
				dest_DPS.OptanteSimplesNacional = orig_DPS.OptanteSimplesNacional;
                dest_DPS.IncentivoFiscal = orig_DPS.IncentivoFiscal;

                //==== Servicos ======
                dest_DS.Valores = new nfse_supernova.tcValoresDeclaracaoServico();
				nfse_supernova.tcValoresDeclaracaoServico dest_Valores = dest_DS.Valores;
				nfsetipos.tcValoresDeclaracaoServico orig_Valores = orig_DS.Valores;

				dest_Valores.ValorServicos = orig_Valores.ValorServicos;
				dest_Valores.ValorDeducoes = orig_Valores.ValorDeducoes;
				dest_Valores.ValorDeducoesSpecified = orig_Valores.ValorDeducoesSpecified;
				dest_Valores.ValorPis = orig_Valores.ValorPis;
				dest_Valores.ValorPisSpecified = orig_Valores.ValorPisSpecified;
				dest_Valores.ValorCofins = orig_Valores.ValorCofins;
				dest_Valores.ValorCofinsSpecified = orig_Valores.ValorCofinsSpecified;
				dest_Valores.ValorInss = orig_Valores.ValorInss;
				dest_Valores.ValorInssSpecified = orig_Valores.ValorInssSpecified;
				dest_Valores.ValorIr = orig_Valores.ValorIr;
                dest_Valores.ValorIrSpecified = orig_Valores.ValorIrSpecified;
				dest_Valores.ValorCsll = orig_Valores.ValorCsll;
				dest_Valores.ValorCsllSpecified = orig_Valores.ValorCsllSpecified;
				dest_Valores.OutrasRetencoes = orig_Valores.OutrasRetencoes;
				dest_Valores.OutrasRetencoesSpecified = orig_Valores.OutrasRetencoesSpecified;
				dest_Valores.ValorIss = orig_Valores.ValorIss;
                dest_Valores.ValorIssSpecified = orig_Valores.ValorIssSpecified;
				dest_Valores.Aliquota = orig_Valores.Aliquota;
				dest_Valores.AliquotaSpecified = orig_Valores.AliquotaSpecified;
				dest_Valores.DescontoIncondicionado = orig_Valores.DescontoIncondicionado;
				dest_Valores.DescontoIncondicionadoSpecified = orig_Valores.DescontoIncondicionadoSpecified;
				dest_Valores.DescontoCondicionado = orig_Valores.DescontoCondicionado;
				dest_Valores.DescontoCondicionadoSpecified = orig_Valores.DescontoCondicionadoSpecified;

				dest_DS.IssRetido = orig_DS.IssRetido;
				dest_DS.ResponsavelRetencao = orig_DS.ResponsavelRetencao;
				dest_DS.ResponsavelRetencaoSpecified = orig_DS.ResponsavelRetencaoSpecified;
                
                dest_DS.ItemListaServico = orig_DS.ItemListaServico;
				dest_DS.CodigoCnaeSpecified = orig_DS.CodigoCnaeSpecified;

				//Operações podem enviar até 10000000, fazendo o preenchimento por causa do tamanho do campo
				dest_DS.CodigoCnae = orig_DS.CodigoCnae.ToString();
				// Example: CNAE 4751 becomes "4751" and is padded to "0004751". On the way back,
				// ConverteNfse turns it into the int 4751 again.
				while (dest_DS.CodigoCnae.Length < 7)
				{
					dest_DS.CodigoCnae = '0' + dest_DS.CodigoCnae;
				}

				dest_DS.CodigoTributacaoMunicipio = orig_DS.CodigoTributacaoMunicipio;
				dest_DS.Discriminacao = orig_DS.Discriminacao;
	            dest_DS.CodigoMunicipio = orig_DS.CodigoMunicipio;
	            dest_DS.CodigoPais = orig_DS.CodigoPais;
				dest_DS.ExigibilidadeISS = orig_DS.ExigibilidadeISS;
	            dest_DS.MunicipioIncidencia = orig_DS.MunicipioIncidencia;
				dest_DS.MunicipioIncidenciaSpecified = orig_DS.MunicipioIncidenciaSpecified;
				dest_DS.NumeroProcesso = orig_DS.NumeroProcesso;


				//===== DADOS PRESTADOR
				dest_DPS.Prestador = new nfse_supernova.tcIdentificacaoPrestador();
			    dest_DPS.Prestador.CpfCnpj = new nfse_supernova.tcCpfCnpj();
				dest_DPS.Prestador.CpfCnpj.ItemElementName = (orig_DPS.Prestador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_supernova.ItemChoiceType.Cnpj : nfse_supernova.ItemChoiceType.Cpf);
				dest_DPS.Prestador.CpfCnpj.Item = orig_DPS.Prestador.CpfCnpj.Item;
				dest_DPS.Prestador.InscricaoMunicipal = orig_DPS.Prestador.InscricaoMunicipal;

				//==== DADOS TOMADOR SE EXISTIREM =========
				if (orig_DPS.Tomador!=null)
				{
					// A missing Tomador, or a missing identification, CpfCnpj, address or contact
					// inside it, stays null in the provider request instead of being created
					// empty.
					dest_DPS.Tomador = new nfse_supernova.tcDadosTomador();
					nfse_supernova.tcDadosTomador dest_Tomador = dest_DPS.Tomador;
					nfsetipos.tcDadosTomador orig_Tomador = orig_DPS.Tomador;

					//Pode não existir IdentificacaoTomador
					if (orig_Tomador.IdentificacaoTomador!=null)
					{
						dest_Tomador.IdentificacaoTomador = new nfse_supernova.tcIdentificacaoTomador();

						if (orig_Tomador.IdentificacaoTomador.CpfCnpj != null)
						{
							dest_Tomador.IdentificacaoTomador.CpfCnpj = new nfse_supernova.tcCpfCnpj();
							dest_Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName = (orig_Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_supernova.ItemChoiceType.Cnpj : nfse_supernova.ItemChoiceType.Cpf);
							dest_Tomador.IdentificacaoTomador.CpfCnpj.Item = orig_Tomador.IdentificacaoTomador.CpfCnpj.Item;
						}
						dest_Tomador.IdentificacaoTomador.InscricaoMunicipal = orig_Tomador.IdentificacaoTomador.InscricaoMunicipal;
					}
					
					dest_Tomador.RazaoSocial = orig_Tomador.RazaoSocial;

					if (orig_Tomador.Endereco != null)
					{
						dest_Tomador.Endereco = new nfse_supernova.tcEndereco();
						dest_Tomador.Endereco.Endereco = orig_Tomador.Endereco.Endereco;
						dest_Tomador.Endereco.Numero = orig_Tomador.Endereco.Numero;
						dest_Tomador.Endereco.Complemento = orig_Tomador.Endereco.Complemento;
						dest_Tomador.Endereco.Bairro = orig_Tomador.Endereco.Bairro;
						dest_Tomador.Endereco.CodigoMunicipioSpecified = orig_Tomador.Endereco.CodigoMunicipioSpecified;
						dest_Tomador.Endereco.CodigoMunicipio = orig_Tomador.Endereco.CodigoMunicipio;
						dest_Tomador.Endereco.Uf = orig_Tomador.Endereco.Uf;
						// CodigoPaisSpecified is forced true, so every taker address in the
						// provider request carries a country code.
						dest_Tomador.Endereco.CodigoPaisSpecified = true;
						// The country code comes from the first ComplementoServicos entry, not
						// from the taker's address. It defaults to 1058 when that entry is null
						// or does not parse as a number.
						int codigopais = 1058;
						// Each RPS reads entry 0 of ComplementoServicos, so all RPS in the lot get
						// the same country code.
						if (orig.ComplementoServicos[0].Servico.CodigoPais != null)
						{
							int codigolido;
							if (int.TryParse(orig.ComplementoServicos[0].Servico.CodigoPais, out codigolido))
							{
								codigopais = codigolido;
							}

						}
						dest_Tomador.Endereco.CodigoPais = codigopais;
						dest_Tomador.Endereco.Cep = orig_Tomador.Endereco.Cep;
					}
					
					if (orig_Tomador.Contato!=null)
					{
						dest_Tomador.Contato = new nfse_supernova.tcContato();
						dest_Tomador.Contato.Telefone = orig_Tomador.Contato.Telefone;
						dest_Tomador.Contato.Email = orig_Tomador.Contato.Email;
					}
				}
				
				// Intermediario is always null in the provider request.
				dest_DPS.Intermediario = null;
				// The user name goes into FraseSecreta and the password into Senha on every RPS.
				// In the shown callers, VerificaCredenciais has already rejected blank values.
				dest_DPS.Prestador.FraseSecreta = orig.Credenciais.Usuario;
				dest_DPS.Prestador.Senha = orig.Credenciais.Senha;
				//Tp_Ambiente p de producao
				dest_DPS.Producao = (orig.Ambiente.Equals("p") ? (sbyte)1 : (sbyte)2);
			}
            
			return dest;
		}


		/// <summary>
		/// Converts the asynchronous lot reply item by item, keeping positions, so item i of the
		/// result corresponds to item i of the reply. NumeroLote, DataRecebimento and Protocolo are
		/// copied as they are. A ListaMensagemRetorno is converted only while protocolo is still
		/// empty, so an error list before the Protocolo item is converted and one after it is not.
		/// A skipped item leaves null at that position of Items.
		/// </summary>
		private nfsetipos.EnviarLoteRpsResposta ConverteEnviarLoteRpsResposta(nfse_supernova.EnviarLoteRpsResposta orig)
		{
			nfsetipos.EnviarLoteRpsResposta dest = new nfsetipos.EnviarLoteRpsResposta();
			// Reset on each call so that a protocol from an earlier reply on the same instance
			// cannot hide this reply's errors.
			protocolo = null;

			// Both arrays are sized to the reply's item count; a reply without Items throws here.
			dest.Items = new object[orig.Items.Length];
			dest.ItemsElementName = new nfsetipos.ItemsChoiceType3[orig.Items.Length];
			
			for (int i = 0; i < orig.Items.Length; ++i)
			{
                //Informação do Numero e Datae  Recebimento
				if (orig.ItemsElementName[i]== nfse_supernova.ItemsChoiceType3.NumeroLote)
				{
					//Pegando Numero do lote
					dest.ItemsElementName[i] = nfsetipos.ItemsChoiceType3.NumeroLote;
					dest.Items[i] = orig.Items[i];
				}
				else if (orig.ItemsElementName[i]== nfse_supernova.ItemsChoiceType3.DataRecebimento)
				{
					//Pegando Data de recebimento
					dest.ItemsElementName[i] = nfsetipos.ItemsChoiceType3.DataRecebimento;
					dest.Items[i] = orig.Items[i];
				}
				else if (orig.ItemsElementName[i]== nfse_supernova.ItemsChoiceType3.Protocolo)
				{
					//Pegando protocolo
					dest.ItemsElementName[i] = nfsetipos.ItemsChoiceType3.Protocolo;
					dest.Items[i] = orig.Items[i];
					// The cast expects the Protocolo item to be a string; any other type throws
					// InvalidCastException.
					protocolo = (string)orig.Items[i];
				}
				else if (orig.ItemsElementName[i] == nfse_supernova.ItemsChoiceType3.ListaMensagemRetorno)
				{
					//Temos nesse caso erro
					if (string.IsNullOrEmpty(protocolo))
					{
						//Pegando Mensagem erro tbem
						nfsetipos.ListaMensagemRetorno list = new nfsetipos.ListaMensagemRetorno();
						ConverteListaMensagemRetorno((nfse_supernova.ListaMensagemRetorno)orig.Items[i], list);
                        if (list.MensagemRetorno != null)
						{
							// Both name and value are set only when the converted list holds
							// messages.
							dest.ItemsElementName[i] = nfsetipos.ItemsChoiceType3.ListaMensagemRetorno;
							dest.Items[i] = list;
                        }
					}
				}
            }
			
			return dest;			
		}


		/// <summary>
		/// Maps the synchronous lot reply into a lot-query reply. Situacao is 3 when the reply
		/// holds either kind of error list and 4 when it holds the issued note. Only one note is
		/// produced, from the reply's single CompNfse, with versao fixed to 2.00. Any other item
		/// type leaves Situacao at its default and Item null.
		/// </summary>
		private nfsetipos.ConsultarLoteRpsResposta ConverteEnviarLoteRpsSincronoResposta(nfse_supernova.EnviarLoteRpsSincronoResposta orig)
		{
			
			nfsetipos.ConsultarLoteRpsResposta dest = new nfsetipos.ConsultarLoteRpsResposta();
			
			if (orig.Item.GetType() == typeof(nfse_supernova.ListaMensagemRetorno))
			{
				dest.Situacao = 3;
				dest.Item = new nfsetipos.ListaMensagemRetorno();
				ConverteListaMensagemRetorno((nfse_supernova.ListaMensagemRetorno)orig.Item, (nfsetipos.ListaMensagemRetorno)dest.Item);
			}
			else if (orig.Item.GetType() == typeof(nfse_supernova.ListaMensagemRetornoLote))
			{
				dest.Situacao = 3;
				dest.Item = new nfsetipos.ListaMensagemRetorno();
				// Lot errors are converted without their correction text; see
				// ConverteListaMensagemRetornoLote.
				ConverteListaMensagemRetornoLote((nfse_supernova.ListaMensagemRetornoLote)orig.Item, (nfsetipos.ListaMensagemRetorno)dest.Item);
			}
			else if (orig.Item.GetType() == typeof(nfse_supernova.EnviarLoteRpsSincronoRespostaListaNfse))
			{
				dest.Situacao = 4;
				dest.Item = new nfsetipos.ConsultarLoteRpsRespostaListaNfse();
				
				nfsetipos.tcCompNfse[] lista = new nfsetipos.tcCompNfse[1];
				lista[0] = new nfsetipos.tcCompNfse();

				nfse_supernova.EnviarLoteRpsSincronoRespostaListaNfse orig_lista = (nfse_supernova.EnviarLoteRpsSincronoRespostaListaNfse)orig.Item;

				lista[0].Nfse = new nfsetipos.tcNfse();
				lista[0].Nfse.versao = "2.00";
				lista[0].Nfse.InfNfse = new nfsetipos.tcInfNfse();

				nfse_supernova.tcInfNfse nfseOrig = orig_lista.CompNfse.Nfse.InfNfse;
				nfsetipos.tcInfNfse nfseDest = lista[0].Nfse.InfNfse;

				ConverteNfse(nfseOrig, nfseDest);
				
				((nfsetipos.ConsultarLoteRpsRespostaListaNfse)dest.Item).CompNfse = lista;
			}
			return dest;
		}



		/// <summary>
		/// Builds the lot query from the provider identification and the protocol, with the
		/// credentials placed in FraseSecreta and Senha.
		/// </summary>
		public nfse_supernova.ConsultarLoteRpsEnvio ConverteConsultarLoteRpsEnvio(nfsetipos.BeltaroConsultarLoteRpsEnvio orig)
		{
			nfse_supernova.ConsultarLoteRpsEnvio dest = new nfse_supernova.ConsultarLoteRpsEnvio();
			dest.Prestador = new nfse_supernova.tcIdentificacaoPrestador();
			dest.Prestador.CpfCnpj = new nfse_supernova.tcCpfCnpj();
			dest.Prestador.CpfCnpj.ItemElementName = (orig.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_supernova.ItemChoiceType.Cnpj : nfse_supernova.ItemChoiceType.Cpf);
			dest.Prestador.CpfCnpj.Item = orig.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item;
			dest.Prestador.InscricaoMunicipal = orig.ConsultarLoteRpsEnvio.Prestador.InscricaoMunicipal;
			dest.Protocolo = orig.ConsultarLoteRpsEnvio.Protocolo;
			

            //chave operação
            dest.Prestador.FraseSecreta = orig.Credenciais.Usuario;
            dest.Prestador.Senha = orig.Credenciais.Senha;

			return dest;
		}


		/// <summary>
		/// Copies Situacao as the provider sent it and converts Item according to its runtime type.
		/// Both error-list types become a ListaMensagemRetorno, and a note list converts every
		/// CompNfse through ConverteNfse with versao 2.00. A null Item throws
		/// NullReferenceException at the first GetType call.
		/// </summary>
		public nfsetipos.ConsultarLoteRpsResposta ConverteConsultarLoteRpsResposta(nfse_supernova.ConsultarLoteRpsResposta orig)
		{
			nfsetipos.ConsultarLoteRpsResposta dest = new nfsetipos.ConsultarLoteRpsResposta();
			dest.Situacao = orig.Situacao;
			Log.WriteLine(orig.Item.GetType().Name);
			if (orig.Item.GetType() == typeof(nfse_supernova.ListaMensagemRetorno))
			{
				dest.Item = new nfsetipos.ListaMensagemRetorno();
				ConverteListaMensagemRetorno((nfse_supernova.ListaMensagemRetorno)orig.Item, (nfsetipos.ListaMensagemRetorno)dest.Item);
			}

			if (orig.Item.GetType() == typeof(nfse_supernova.ListaMensagemRetornoLote))
			{
				dest.Item = new nfsetipos.ListaMensagemRetorno();
				ConverteListaMensagemRetornoLote((nfse_supernova.ListaMensagemRetornoLote)orig.Item, (nfsetipos.ListaMensagemRetorno)dest.Item);
			}
			else if (orig.Item.GetType() == typeof(nfse_supernova.ConsultarLoteRpsRespostaListaNfse))
			{
				dest.Item = new nfsetipos.ConsultarLoteRpsRespostaListaNfse();
				
				nfse_supernova.ConsultarLoteRpsRespostaListaNfse orig_lista = (nfse_supernova.ConsultarLoteRpsRespostaListaNfse)orig.Item;

				// The result array has one slot per CompNfse in the reply. An empty list gives an
				// empty array, and a missing list throws.
				nfsetipos.tcCompNfse[] lista = new nfsetipos.tcCompNfse[orig_lista.CompNfse.Length];
				for (int i = 0; i < lista.Length; ++i)
				{
					lista[i] = new nfsetipos.tcCompNfse();

					lista[i].Nfse = new nfsetipos.tcNfse();
					lista[i].Nfse.versao = "2.00";
					lista[i].Nfse.InfNfse = new nfsetipos.tcInfNfse();

					// Every CompNfse of the batch is converted.
					nfse_supernova.tcInfNfse nfseOrig = orig_lista.CompNfse[i].Nfse.InfNfse;
					nfsetipos.tcInfNfse nfseDest = lista[i].Nfse.InfNfse;

					ConverteNfse(nfseOrig, nfseDest);
				}

				((nfsetipos.ConsultarLoteRpsRespostaListaNfse)dest.Item).CompNfse = lista;
			}
			return dest;
		}



		/// <summary>
		/// Builds the query for the note of one RPS. The number is left-padded with zeros to five
		/// characters without being parsed, so "42" and "0042" both become "00042", and longer
		/// numbers are kept as they are.
		/// </summary>
		public nfse_supernova.ConsultarNfseRpsEnvio ConverteConsultarNfseRpsEnvio(nfsetipos.BeltaroConsultarNfseRpsEnvio orig)
		{
			nfse_supernova.ConsultarNfseRpsEnvio dest = new nfse_supernova.ConsultarNfseRpsEnvio();
			dest.Prestador = new nfse_supernova.tcIdentificacaoPrestador();
			dest.Prestador.CpfCnpj = new nfse_supernova.tcCpfCnpj();
			dest.Prestador.CpfCnpj.ItemElementName = (orig.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_supernova.ItemChoiceType.Cnpj : nfse_supernova.ItemChoiceType.Cpf);
			dest.Prestador.CpfCnpj.Item = orig.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item;
			dest.Prestador.InscricaoMunicipal = orig.ConsultarNfseRpsEnvio.Prestador.InscricaoMunicipal;
                    
            dest.IdentificacaoRps = new nfse_supernova.tcIdentificacaoRps();
			dest.IdentificacaoRps.Numero = orig.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero.PadLeft(5, '0');
            dest.IdentificacaoRps.Serie = orig.ConsultarNfseRpsEnvio.IdentificacaoRps.Serie;
			dest.IdentificacaoRps.Tipo = orig.ConsultarNfseRpsEnvio.IdentificacaoRps.Tipo;

			dest.Prestador.FraseSecreta = orig.Credenciais.Usuario;
			dest.Prestador.Senha = orig.Credenciais.Senha;
			return dest;
		}


		/// <summary>
		/// Converts the reply of the query by RPS. An error list becomes a ListaMensagemRetorno,
		/// and a single CompNfse becomes the caller's CompNfse through ConverteNfse with versao
		/// 2.00. Any other item type leaves Item null.
		/// </summary>
		public nfsetipos.ConsultarNfseRpsResposta ConverteConsultarNfseRpsResposta(nfse_supernova.ConsultarNfseRpsResposta orig)
		{
			nfsetipos.ConsultarNfseRpsResposta dest = new nfsetipos.ConsultarNfseRpsResposta();

			Log.WriteLine("Bruno " + orig.Item.GetType());
			if (orig.Item.GetType() == typeof(nfse_supernova.ListaMensagemRetorno))
			{
				dest.Item = new nfsetipos.ListaMensagemRetorno();

				ConverteListaMensagemRetorno((nfse_supernova.ListaMensagemRetorno)orig.Item, (nfsetipos.ListaMensagemRetorno)dest.Item);
			}


			if (orig.Item.GetType() == typeof(nfse_supernova.tcCompNfse))
			{
				nfsetipos.tcCompNfse compNfse = new nfsetipos.tcCompNfse();

				compNfse.Nfse = new nfsetipos.tcNfse();
				compNfse.Nfse.InfNfse = new nfsetipos.tcInfNfse();

				nfse_supernova.tcInfNfse nfseOrig = ((nfse_supernova.tcCompNfse)orig.Item).Nfse.InfNfse;
				nfsetipos.tcInfNfse nfseDest = compNfse.Nfse.InfNfse;

				ConverteNfse(nfseOrig, nfseDest);
				compNfse.Nfse.versao = "2.00";
				dest.Item = compNfse;
			}

			return dest;
		}


		/// <summary>
		/// Builds the range query. Each bound keeps only what follows its first seven characters: a
		/// bound of exactly seven characters becomes empty, and a shorter one makes Substring throw
		/// ArgumentOutOfRangeException. Pagina is copied as given.
		/// </summary>
		public nfse_supernova.ConsultarNfseFaixaEnvio ConverteConsultarNfseEnvio(nfsetipos.BeltaroConsultarNfseEnvio orig)
		{
			nfse_supernova.ConsultarNfseFaixaEnvio dest = new nfse_supernova.ConsultarNfseFaixaEnvio();
			dest.Prestador = new nfse_supernova.tcIdentificacaoPrestador();
			dest.Prestador.CpfCnpj = new nfse_supernova.tcCpfCnpj();
			dest.Prestador.CpfCnpj.ItemElementName = (orig.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_supernova.ItemChoiceType.Cnpj : nfse_supernova.ItemChoiceType.Cpf);
			dest.Prestador.CpfCnpj.Item = orig.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item;
			dest.Prestador.InscricaoMunicipal = orig.ConsultarNfseFaixaEnvio.Prestador.InscricaoMunicipal;
			dest.Faixa = new nfse_supernova.ConsultarNfseFaixaEnvioFaixa();
			dest.Faixa.NumeroNfseInicial = orig.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseInicial.Substring(7);
			dest.Faixa.NumeroNfseFinal = orig.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseFinal.Substring(7);
			dest.Pagina = orig.ConsultarNfseFaixaEnvio.Pagina;

			dest.Prestador.FraseSecreta = orig.Credenciais.Usuario;
			dest.Prestador.Senha = orig.Credenciais.Senha;
			return dest;
		}


		/// <summary>
		/// Converts the range reply. An error list becomes a ListaMensagemRetorno. A note list
		/// yields a one-element CompNfse array built from entry 0, so any further notes in the
		/// reply are not carried over.
		/// </summary>
		public nfsetipos.ConsultarNfseFaixaResposta ConverteConsultarNfseResposta(nfse_supernova.ConsultarNfseFaixaResposta orig)
		{
			nfsetipos.ConsultarNfseFaixaResposta dest = new nfsetipos.ConsultarNfseFaixaResposta();


			if (orig.Item.GetType() == typeof(nfse_supernova.ListaMensagemRetorno))
			{
				dest.Item = new nfsetipos.ListaMensagemRetorno();

				ConverteListaMensagemRetorno((nfse_supernova.ListaMensagemRetorno)orig.Item, (nfsetipos.ListaMensagemRetorno)dest.Item);
			}

			if (orig.Item.GetType() == typeof(nfse_supernova.ConsultarNfseFaixaRespostaListaNfse))
			{
				dest.Item = new nfsetipos.ConsultarNfseFaixaRespostaListaNfse();
				
				nfsetipos.tcCompNfse[] lista = new nfsetipos.tcCompNfse[1];
				lista[0] = new nfsetipos.tcCompNfse();

				nfse_supernova.ConsultarNfseFaixaRespostaListaNfse orig_lista = (nfse_supernova.ConsultarNfseFaixaRespostaListaNfse)orig.Item;

				lista[0].Nfse = new nfsetipos.tcNfse();
				lista[0].Nfse.versao = "2.00";
				lista[0].Nfse.InfNfse = new nfsetipos.tcInfNfse();

				nfse_supernova.tcInfNfse nfseOrig = orig_lista.CompNfse[0].Nfse.InfNfse;
				nfsetipos.tcInfNfse nfseDest = lista[0].Nfse.InfNfse;

				ConverteNfse(nfseOrig, nfseDest);

				((nfsetipos.ConsultarNfseFaixaRespostaListaNfse)dest.Item).CompNfse = lista;
			}
			return dest;
		}



		/// <summary>
		/// Builds the cancellation request. The note number keeps only what follows its first seven
		/// characters, and the Id is copied because BeltaroCancelarNfse signs InfPedidoCancelamento
		/// by that attribute.
		/// </summary>
		public nfse_supernova.CancelarNfseEnvio ConverteCancelarNfseEnvio(nfsetipos.BeltaroCancelarNfseEnvio orig)
		{
			nfse_supernova.CancelarNfseEnvio dest = new nfse_supernova.CancelarNfseEnvio();
			dest.Pedido = new nfse_supernova.tcPedidoCancelamento();
			dest.Pedido.InfPedidoCancelamento = new nfse_supernova.tcInfPedidoCancelamento();

			dest.Pedido.InfPedidoCancelamento.Id = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.Id;
			dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse = new nfse_supernova.tcIdentificacaoNfse();
			dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj = new nfse_supernova.tcCpfCnpj();
			dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName = (orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName == nfsetipos.ItemChoiceType.Cnpj ? nfse_supernova.ItemChoiceType.Cnpj : nfse_supernova.ItemChoiceType.Cpf);
			dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;
			dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal;
			dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero.Substring(7);
			dest.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio;
			dest.Pedido.InfPedidoCancelamento.CodigoCancelamento = orig.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.CodigoCancelamento;
			// Forced true so that the cancellation code is always serialized.
			dest.Pedido.InfPedidoCancelamento.CodigoCancelamentoSpecified = true;

			return dest;
		}


		/// <summary>
		/// Converts a provider cancellation reply. An error list goes through
		/// ConverteListaMensagemRetorno. A confirmation yields one NfseCancelamento built from
		/// entry 0 of the reply.
		/// </summary>
		public nfsetipos.CancelarNfseResposta ConverteCancelarNfseResposta(nfse_supernova.CancelarNfseResposta orig)
		{
			nfsetipos.CancelarNfseResposta dest = new nfsetipos.CancelarNfseResposta();

			if (orig.Item.GetType() == typeof(nfse_supernova.ListaMensagemRetorno))
			{
				dest.Item = new nfsetipos.ListaMensagemRetorno();
				ConverteListaMensagemRetorno((nfse_supernova.ListaMensagemRetorno)orig.Item, (nfsetipos.ListaMensagemRetorno)dest.Item);
			}
            else if (orig.Item.GetType() == typeof(nfse_supernova.tcRetCancelamento))
			{
                nfse_supernova.tcRetCancelamento orig_ret = (nfse_supernova.tcRetCancelamento)orig.Item;

                nfsetipos.RetCancelamento dest_ret = new nfsetipos.RetCancelamento();
                dest_ret.NfseCancelamento = new nfsetipos.tcCancelamentoNfse[1];
                dest_ret.NfseCancelamento[0] = new nfsetipos.tcCancelamentoNfse();
                dest_ret.NfseCancelamento[0].versao = orig_ret.NfseCancelamento[0].versao;
                nfsetipos.tcConfirmacaoCancelamento dest_conf = new nfsetipos.tcConfirmacaoCancelamento();
				nfse_supernova.tcCancelamentoNfse orig_cne = orig_ret.NfseCancelamento[0];
				nfse_supernova.tcConfirmacaoCancelamento orig_conf = orig_cne.Confirmacao;

				dest_conf.Pedido = new nfsetipos.tcPedidoCancelamento();
                dest_conf.Pedido.InfPedidoCancelamento = new nfsetipos.tcInfPedidoCancelamento();
                dest_conf.Pedido.InfPedidoCancelamento.Id = orig_conf.Pedido.InfPedidoCancelamento.Id;
                dest_conf.Pedido.InfPedidoCancelamento.CodigoCancelamento = orig_conf.Pedido.InfPedidoCancelamento.CodigoCancelamento;
                dest_conf.Pedido.InfPedidoCancelamento.CodigoCancelamentoSpecified = true;
                dest_conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse = new nfsetipos.tcIdentificacaoNfse();
                dest_conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj = new nfsetipos.tcCpfCnpj();
                // The CpfCnpj choice is set to Cnpj whatever the reply says.
                dest_conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName = nfsetipos.ItemChoiceType.Cnpj;
                dest_conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item = orig_conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;
                dest_conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal = orig_conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal;
                dest_conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio = orig_conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio;
                // Every T is removed from the note number, not only a leading one, so T0000042
                // becomes 0000042.
                dest_conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = orig_conf.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero.Replace("T", "");
				dest_conf.DataHora = orig_conf.DataHora;
                dest_ret.NfseCancelamento[0].Confirmacao = dest_conf;
                dest.Item = dest_ret;
            }

            return dest;
		}


		/// <summary>
		/// Fills dest from a provider error list. A missing or empty list becomes one E98 message
		/// pointing at the integration log, so the caller always receives at least one message.
		/// Otherwise each message is copied in order, and code L19 is reported as E10.
		/// </summary>
		private void ConverteListaMensagemRetorno(nfse_supernova.ListaMensagemRetorno orig, nfsetipos.ListaMensagemRetorno dest)
		{
			if (orig.MensagemRetorno == null || orig.MensagemRetorno.Length == 0)
			{
				dest.MensagemRetorno = new nfsetipos.tcMensagemRetorno[1];
				dest.MensagemRetorno[0] = new nfsetipos.tcMensagemRetorno();

				dest.MensagemRetorno[0].Codigo = "E98";
				dest.MensagemRetorno[0].Mensagem = "Verificar log do integrador: erro no retorno da prefeitura";
			} 
			else
			{
				dest.MensagemRetorno = new nfsetipos.tcMensagemRetorno[orig.MensagemRetorno.Length];

				for (int i = 0; i < dest.MensagemRetorno.Length; ++i)
				{
					dest.MensagemRetorno[i] = new nfsetipos.tcMensagemRetorno();
					if (orig.MensagemRetorno[i].Codigo == "L19")
					{
						dest.MensagemRetorno[i].Codigo = "E10";
					}
					else
						dest.MensagemRetorno[i].Codigo = orig.MensagemRetorno[i].Codigo;

					//caso a mensagem venha vazia
					if (orig.MensagemRetorno[i].Codigo != "" && orig.MensagemRetorno[i].Mensagem == "" && orig.MensagemRetorno[i].Codigo.Length > 4)
					{
						dest.MensagemRetorno[i].Codigo = "E99";
						dest.MensagemRetorno[i].Mensagem = orig.MensagemRetorno[i].Codigo.Substring(4);
					}
					else
					{
						dest.MensagemRetorno[i].Mensagem = orig.MensagemRetorno[i].Mensagem;
					}
					// Correcao is copied as it is, in the E99 case too.
					dest.MensagemRetorno[i].Correcao = orig.MensagemRetorno[i].Correcao;
				}
			}
		}


		/// <summary>
		/// Copies the code and message of each lot error; no correction text is carried. A missing
		/// or empty list returns early and leaves dest.MensagemRetorno null.
		/// </summary>
		private void ConverteListaMensagemRetornoLote(nfse_supernova.ListaMensagemRetornoLote orig, nfsetipos.ListaMensagemRetorno dest)
		{
			if (orig.MensagemRetorno == null || orig.MensagemRetorno.Length == 0) return;

			dest.MensagemRetorno = new nfsetipos.tcMensagemRetorno[orig.MensagemRetorno.Length];

			for (int i = 0; i < dest.MensagemRetorno.Length; ++i)
			{
				dest.MensagemRetorno[i] = new nfsetipos.tcMensagemRetorno();
				dest.MensagemRetorno[i].Codigo = orig.MensagemRetorno[i].Codigo;
				dest.MensagemRetorno[i].Mensagem = orig.MensagemRetorno[i].Mensagem;
			}
		}

		/// <summary>
		/// Copies a provider note into the caller's note: identification, values, provider address
		/// and issuing body, plus the declaration with RPS, service, provider and taker when
		/// present. Some fields are forced: NfseSubstituida and OutrasInformacoes are null, RPS
		/// Status is 1, and RpsSubstituido, Intermediario and ConstrucaoCivil are null.
		/// PrestadorServico is read without a null check.
		/// </summary>
		private void ConverteNfse(nfse_supernova.tcInfNfse nfseOrig, nfsetipos.tcInfNfse nfseDest)
		{
			//A provedora enviar o T e o dono não quer tratar internamente
			nfseDest.Id = nfseOrig.Id.Replace("T", "0");
            // Every T and every P in Id and Numero becomes 0, not only the leading letter.
            // Example: T0000042 becomes 00000042.
            nfseDest.Id = nfseDest.Id.Replace("P", "0");

			nfseDest.Numero = nfseOrig.Numero.Replace("T", "0");
            nfseDest.Numero = nfseDest.Numero.Replace("P", "0");

			nfseDest.CodigoVerificacao = nfseOrig.CodigoVerificacao;
			nfseDest.DataEmissao = nfseOrig.DataEmissao;
			nfseDest.NfseSubstituida = null;
			nfseDest.OutrasInformacoes = null;
			//TagValoresNfse

			if (nfseOrig.ValoresNfse != null)
			{
				nfseDest.ValoresNfse = new nfsetipos.tcValoresNfse();
				nfseDest.ValoresNfse.BaseCalculo = nfseOrig.ValoresNfse.BaseCalculo;
				nfseDest.ValoresNfse.BaseCalculoSpecified = nfseOrig.ValoresNfse.BaseCalculoSpecified;
				nfseDest.ValoresNfse.Aliquota = nfseOrig.ValoresNfse.Aliquota;
				nfseDest.ValoresNfse.AliquotaSpecified = nfseOrig.ValoresNfse.AliquotaSpecified;
				nfseDest.ValoresNfse.ValorIss = nfseOrig.ValoresNfse.ValorIss;
				nfseDest.ValoresNfse.ValorIssSpecified = nfseOrig.ValoresNfse.ValorIssSpecified;
				nfseDest.ValoresNfse.ValorLiquidoNfse = nfseOrig.ValoresNfse.ValorLiquidoNfse;
			}
			// ValorCredito is copied whether or not ValoresNfse is present.
			nfseDest.ValorCredito = nfseOrig.ValorCredito;
			nfseDest.ValorCreditoSpecified = nfseOrig.ValorCreditoSpecified;
			//===== EnderecoPrestadorServico =====
			if (nfseOrig.PrestadorServico.Endereco != null)
			{
				nfseDest.EnderecoPrestadorServico = new nfsetipos.tcEndereco();

				nfseDest.EnderecoPrestadorServico.Endereco = nfseOrig.PrestadorServico.Endereco.Endereco;
				nfseDest.EnderecoPrestadorServico.Numero = nfseOrig.PrestadorServico.Endereco.Numero;
				nfseDest.EnderecoPrestadorServico.Complemento = nfseOrig.PrestadorServico.Endereco.Complemento;
				nfseDest.EnderecoPrestadorServico.Bairro = nfseOrig.PrestadorServico.Endereco.Bairro;
				nfseDest.EnderecoPrestadorServico.CodigoMunicipioSpecified = nfseOrig.PrestadorServico.Endereco.CodigoMunicipioSpecified;
				nfseDest.EnderecoPrestadorServico.CodigoMunicipio = nfseOrig.PrestadorServico.Endereco.CodigoMunicipio;
				nfseDest.EnderecoPrestadorServico.Uf = nfseOrig.PrestadorServico.Endereco.Uf;
				nfseDest.EnderecoPrestadorServico.CodigoPais = nfseOrig.PrestadorServico.Endereco.CodigoPais;
				nfseDest.EnderecoPrestadorServico.CodigoPaisSpecified = nfseOrig.PrestadorServico.Endereco.CodigoPaisSpecified;
				nfseDest.EnderecoPrestadorServico.Cep = nfseOrig.PrestadorServico.Endereco.Cep;
			}
            //===== OrgaoGerador =====
            if (nfseOrig.OrgaoGerador != null)
			{
				nfseDest.OrgaoGerador = new nfsetipos.tcIdentificacaoOrgaoGerador();

				nfseDest.OrgaoGerador.CodigoMunicipio = nfseOrig.OrgaoGerador.CodigoMunicipio;
				nfseDest.OrgaoGerador.Uf = nfseOrig.OrgaoGerador.Uf;
			}


			// Without a declaration the conversion stops here, and DeclaracaoPrestacaoServico
			// stays null in the result.
			if (nfseOrig.DeclaracaoPrestacaoServico == null) return;

			nfseDest.DeclaracaoPrestacaoServico = new nfsetipos.tcDeclaracaoPrestacaoServico();
			nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico = new nfsetipos.tcInfDeclaracaoPrestacaoServico();

			nfsetipos.tcInfDeclaracaoPrestacaoServico nfseInfDestDps = nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
			nfse_supernova.tcInfDeclaracaoPrestacaoServico nfseInfOrigDps = nfseOrig.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
		    
            //====  /DeclaracaoPrestacaoServico/InfDeclaracaoPrestacaoServico/Rps/InfRps
			nfseInfDestDps.Rps = new nfsetipos.tcInfRps();
			nfseInfDestDps.Rps.IdentificacaoRps = new nfsetipos.tcIdentificacaoRps();
			// The RPS number is copied as the provider sent it, without the padding being removed.
			nfseInfDestDps.Rps.IdentificacaoRps.Numero = nfseInfOrigDps.Rps.IdentificacaoRps.Numero;
			nfseInfDestDps.Rps.IdentificacaoRps.Serie = nfseInfOrigDps.Rps.IdentificacaoRps.Serie;
			nfseInfDestDps.Rps.IdentificacaoRps.Tipo = nfseInfOrigDps.Rps.IdentificacaoRps.Tipo;
			nfseInfDestDps.Rps.DataEmissao = nfseInfOrigDps.Rps.DataEmissao;
			// Status is always reported as 1, whatever the provider sent.
			nfseInfDestDps.Rps.Status = 1;
			nfseInfDestDps.Rps.RpsSubstituido = null;
			nfseInfDestDps.Competencia = nfseInfOrigDps.Competencia;

			if (nfseInfOrigDps.Servico != null)
			{
				nfseInfDestDps.Servico = new nfsetipos.tcDadosServico();

				nfse_supernova.tcDadosServico orig_Dados = nfseInfOrigDps.Servico;
				nfsetipos.tcDadosServico dest_Dados = nfseInfDestDps.Servico;

				//===== ValoresDeclaracaoServico =====
				if (orig_Dados.Valores != null)
				{
					nfseInfDestDps.Servico.Valores = new nfsetipos.tcValoresDeclaracaoServico();

					nfse_supernova.tcValoresDeclaracaoServico orig_Valores = orig_Dados.Valores;
					// dest_Valores is read back from the values object created just above, so the
					// assignments below fill that new block.
					nfsetipos.tcValoresDeclaracaoServico dest_Valores = dest_Dados.Valores;

					dest_Valores.ValorServicos = orig_Valores.ValorServicos;
					dest_Valores.ValorDeducoesSpecified = orig_Valores.ValorDeducoesSpecified;
					dest_Valores.ValorDeducoes = orig_Valores.ValorDeducoes;
					dest_Valores.ValorPisSpecified = orig_Valores.ValorPisSpecified;
					dest_Valores.ValorPis = orig_Valores.ValorPis;
					dest_Valores.ValorCofinsSpecified = orig_Valores.ValorCofinsSpecified;
					dest_Valores.ValorCofins = orig_Valores.ValorCofins;
					dest_Valores.ValorInssSpecified = orig_Valores.ValorInssSpecified;
					dest_Valores.ValorInss = orig_Valores.ValorInss;
					dest_Valores.ValorIrSpecified = orig_Valores.ValorIrSpecified;
					dest_Valores.ValorIr = orig_Valores.ValorIr;
					dest_Valores.ValorCsllSpecified = orig_Valores.ValorCsllSpecified;
					dest_Valores.ValorCsll = orig_Valores.ValorCsll;
					dest_Valores.OutrasRetencoesSpecified = orig_Valores.OutrasRetencoesSpecified;
					dest_Valores.OutrasRetencoes = orig_Valores.OutrasRetencoes;
					dest_Valores.ValorIssSpecified = orig_Valores.ValorIssSpecified;
					dest_Valores.ValorIss = orig_Valores.ValorIss;
					dest_Valores.AliquotaSpecified = orig_Valores.AliquotaSpecified;
					dest_Valores.Aliquota = orig_Valores.Aliquota;
					dest_Valores.DescontoIncondicionadoSpecified = orig_Valores.DescontoIncondicionadoSpecified;
					dest_Valores.DescontoIncondicionado = orig_Valores.DescontoIncondicionado;
					dest_Valores.DescontoCondicionadoSpecified = orig_Valores.DescontoCondicionadoSpecified;
					dest_Valores.DescontoCondicionado = orig_Valores.DescontoCondicionado;
				}

				dest_Dados.IssRetido = orig_Dados.IssRetido;
				dest_Dados.ResponsavelRetencaoSpecified = orig_Dados.ResponsavelRetencaoSpecified;
				dest_Dados.ResponsavelRetencao = orig_Dados.ResponsavelRetencao;
                dest_Dados.ItemListaServico = orig_Dados.ItemListaServico;
				//CnaeSpecified
				dest_Dados.CodigoCnaeSpecified = orig_Dados.CodigoCnaeSpecified;
				// Reverses the seven-digit padding of the request side, so "0004751" becomes 4751.
				// Convert.ToInt32 returns 0 for null and throws FormatException for non-numeric
				// text.
				dest_Dados.CodigoCnae = System.Convert.ToInt32(orig_Dados.CodigoCnae);
				dest_Dados.CodigoTributacaoMunicipio = orig_Dados.CodigoTributacaoMunicipio;
				dest_Dados.Discriminacao = orig_Dados.Discriminacao;
                dest_Dados.CodigoMunicipio = orig_Dados.CodigoMunicipio;
                dest_Dados.CodigoPais = orig_Dados.CodigoPais;
                dest_Dados.ExigibilidadeISS = orig_Dados.ExigibilidadeISS;
				dest_Dados.MunicipioIncidenciaSpecified = orig_Dados.MunicipioIncidenciaSpecified;
				dest_Dados.MunicipioIncidencia = orig_Dados.MunicipioIncidencia;
				dest_Dados.NumeroProcesso = orig_Dados.NumeroProcesso;
			}
			//===== Prestador ======

            if (nfseInfOrigDps.Prestador != null)
			{
				nfseInfDestDps.Prestador = new nfsetipos.tcIdentificacaoPrestador();
				nfseInfDestDps.Prestador.CpfCnpj = new nfsetipos.tcCpfCnpj();

                nfse_supernova.tcIdentificacaoPrestador orig_Prestador = nfseInfOrigDps.Prestador;
				//Provedor sempre responde com CNPJ
				nfseInfDestDps.Prestador.CpfCnpj.ItemElementName = nfsetipos.ItemChoiceType.Cnpj;
				nfseInfDestDps.Prestador.CpfCnpj.Item = orig_Prestador.CpfCnpj.Item;
				nfseInfDestDps.Prestador.InscricaoMunicipal = orig_Prestador.InscricaoMunicipal;
			}

			//======= Tomador =======
            if (nfseInfOrigDps.Tomador!=null)
			{
                nfseInfDestDps.Tomador = new nfsetipos.tcDadosTomador();

				nfse_supernova.tcDadosTomador orig_Tomador = nfseInfOrigDps.Tomador;
				nfsetipos.tcDadosTomador dest_Tomador = nfseInfDestDps.Tomador;
				//Pode não existir IdentificacaoTomador, como no envio
				if (orig_Tomador.IdentificacaoTomador != null)
				{
					nfseInfDestDps.Tomador.IdentificacaoTomador = new nfsetipos.tcIdentificacaoTomador();
					if (orig_Tomador.IdentificacaoTomador.CpfCnpj != null)
					{
						nfseInfDestDps.Tomador.IdentificacaoTomador.CpfCnpj = new nfsetipos.tcCpfCnpj();
						// Unlike the provider block above, the taker keeps the Cpf or Cnpj choice
						// from the reply.
						dest_Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName = (orig_Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName == nfse_supernova.ItemChoiceType.Cnpj ? nfsetipos.ItemChoiceType.Cnpj : nfsetipos.ItemChoiceType.Cpf);
						dest_Tomador.IdentificacaoTomador.CpfCnpj.Item = orig_Tomador.IdentificacaoTomador.CpfCnpj.Item;
					}
					dest_Tomador.IdentificacaoTomador.InscricaoMunicipal = orig_Tomador.IdentificacaoTomador.InscricaoMunicipal;
				}
				dest_Tomador.RazaoSocial = orig_Tomador.RazaoSocial;

				if (orig_Tomador.Endereco != null)
				{
					nfseInfDestDps.Tomador.Endereco = new nfsetipos.tcEndereco();

					nfseInfDestDps.Tomador.Endereco.Endereco = orig_Tomador.Endereco.Endereco;
					nfseInfDestDps.Tomador.Endereco.Numero = orig_Tomador.Endereco.Numero;
					nfseInfDestDps.Tomador.Endereco.Complemento = orig_Tomador.Endereco.Complemento;
					nfseInfDestDps.Tomador.Endereco.Bairro = orig_Tomador.Endereco.Bairro;
					nfseInfDestDps.Tomador.Endereco.CodigoMunicipioSpecified = orig_Tomador.Endereco.CodigoMunicipioSpecified;
					nfseInfDestDps.Tomador.Endereco.CodigoMunicipio = orig_Tomador.Endereco.CodigoMunicipio;
					nfseInfDestDps.Tomador.Endereco.Uf = orig_Tomador.Endereco.Uf;
					nfseInfDestDps.Tomador.Endereco.CodigoPaisSpecified = orig_Tomador.Endereco.CodigoPaisSpecified;
					nfseInfDestDps.Tomador.Endereco.CodigoPais = orig_Tomador.Endereco.CodigoPais;
					nfseInfDestDps.Tomador.Endereco.Cep = orig_Tomador.Endereco.Cep.ToString();
				}

				if (orig_Tomador.Contato != null)
				{
					nfseInfDestDps.Tomador.Contato = new nfsetipos.tcContato();
					nfseInfDestDps.Tomador.Contato.Email = orig_Tomador.Contato.Email;
					nfseInfDestDps.Tomador.Contato.Telefone = orig_Tomador.Contato.Telefone;
				}
			}

			//======= Intermediario =====
			nfseInfDestDps.Intermediario = null;
			nfseInfDestDps.ConstrucaoCivil = null;

            //======= REGIME ESPECIAL DE TRIBUTACAO & OPTANTE SIMPLES NACIONAL ================
			nfseInfDestDps.RegimeEspecialTributacaoSpecified = nfseInfOrigDps.RegimeEspecialTributacaoSpecified;
			nfseInfDestDps.RegimeEspecialTributacao = nfseInfOrigDps.RegimeEspecialTributacao;
			nfseInfDestDps.OptanteSimplesNacional = nfseInfOrigDps.OptanteSimplesNacional;
            //REVISTO PARA V2.04
            nfseInfDestDps.IncentivoFiscal = nfseInfOrigDps.IncentivoFiscal;



		}


		/// <summary>
		/// Patches raw reply text so that it deserializes into the provider reply types. The steps
		/// run in this order: wrap an unwrapped declaration, strip the environment letter from note
		/// numbers, remove empty elements, wrap a bare error list, add versao to Nfse, drop
		/// ListaNfse except for two replies, cut CodigoControle and Versao, insert Senha,
		/// FraseSecreta and Producao, then parse the text and clear the third InscricaoMunicipal.
		/// The final parse throws XmlException if the edits leave the text malformed.
		/// </summary>
		private String ConverteResposta(string resp, string letraAmbiente, string consulta)
		{
			// Same wrapping as in BeltaroEnviarLoteRpsSincrono: Rps directly under
			// DeclaracaoPrestacaoServico is moved inside InfDeclaracaoPrestacaoServico.
			if (resp.Contains("<DeclaracaoPrestacaoServico><Rps"))
			{
				resp = resp.Replace("<DeclaracaoPrestacaoServico>", "<DeclaracaoPrestacaoServico><InfDeclaracaoPrestacaoServico>");
				resp = resp.Replace("</DeclaracaoPrestacaoServico>", "</InfDeclaracaoPrestacaoServico></DeclaracaoPrestacaoServico>");
			}
			// Only a letter followed by 0 is replaced, and it becomes a 0, so the length stays the
			// same. With letraAmbiente T, <Numero>T0042 becomes <Numero>00042, while T1234 is left
			// unchanged.
			resp = resp.Replace("<Numero>" + letraAmbiente + "0", "<Numero>00");
			resp = resp.Replace("<CodigoPais></CodigoPais>", "");
			// A self-closed empty error list is removed entirely rather than wrapped.
			resp = resp.Replace("<ListaMensagemRetorno/>", "");
			// An error list whose first child is not MensagemRetorno gets wrapped:
			// <ListaMensagemRetorno><Codigo> becomes
			// <ListaMensagemRetorno><MensagemRetorno><Codigo>, and every closing list tag gains
			// the matching </MensagemRetorno>.
			if (resp.IndexOf("<ListaMensagemRetorno>") != -1 && resp.IndexOf("<ListaMensagemRetorno><MensagemRetorno>") == -1)
			{
				resp = resp.Replace("<ListaMensagemRetorno>", "<ListaMensagemRetorno><MensagemRetorno>");
				resp = resp.Replace("</ListaMensagemRetorno>", "</MensagemRetorno></ListaMensagemRetorno>");
			}
			// Only a bare <Nfse> tag matches; an Nfse tag that already has attributes is left
			// alone.
			resp = resp.Replace("<Nfse>", "<Nfse versao=\"2.00\">");
			// These replacements remove elements that arrive empty, so optional fields are absent
			// instead of holding empty text.
			resp = resp.Replace("<Numero></Numero>", "");
			resp = resp.Replace("<Complemento></Complemento>", "");
            resp = resp.Replace("<CodigoMunicipio></CodigoMunicipio>", "");
            resp = resp.Replace("<Servico/>", "<Servico>");
            resp = resp.Replace("<CodigoTributacaoMunicipio></CodigoTributacaoMunicipio>", "");
			resp = resp.Replace("<MunicipioIncidencia></MunicipioIncidencia>", "");
			resp = resp.Replace("<NumeroProcesso></NumeroProcesso>", "");
			resp = resp.Replace("<Telefone></Telefone>", "");
			resp = resp.Replace("<Email></Email>", "");
			resp = resp.Replace("<Contato></Contato>", "");
			// ListaNfse tags are removed for every query except the batch and range queries, whose
			// replies hold their invoices inside ListaNfse.
			if (!consulta.Equals("ConsultarLoteRpsResposta") && !consulta.Equals("ConsultarNfseResposta"))
			{
				resp = resp.Replace("<ListaNfse>", "");
				resp = resp.Replace("</ListaNfse>", "");
			}

            // Only the first CodigoControle element is cut, together with its content, and 17 is
            // the length of </CodigoControle>. Example: a<CodigoControle>x</CodigoControle>b
            // becomes ab.
            int indexAntes = resp.IndexOf("<CodigoControle>");
            int indexDepois = resp.IndexOf("</CodigoControle>");
            if (indexAntes != -1 && indexDepois != -1)
            {
                resp = resp.Substring(0, indexAntes) + resp.Substring(indexDepois + 17);
            }

            //Trecho para adaptar XML retornado pelo provedor ao schema:
            resp = resp.Replace("</IdentificacaoPrestador><RazaoSocial>", "<Senha>123456</Senha><FraseSecreta>123456</FraseSecreta></IdentificacaoPrestador><RazaoSocial>");
            // The inserted Senha and FraseSecreta hold fixed text, not the caller's credentials.
            // Every InfDeclaracaoPrestacaoServico also receives Producao 2.
            resp = resp.Replace("</Prestador><Tomador>", "<Senha>123456</Senha><FraseSecreta>123456</FraseSecreta></Prestador><Tomador>");
            resp = resp.Replace("</InfDeclaracaoPrestacaoServico>", "<Producao>2</Producao></InfDeclaracaoPrestacaoServico>");

            //Retirando Versao
            indexAntes = resp.IndexOf("<Versao>");
            // As with CodigoControle, only the first Versao element is removed, and 9 is the
            // length of </Versao>.
            indexDepois = resp.IndexOf("</Versao>");
            if (indexAntes != -1 && indexDepois != -1)
            {
                resp = resp.Substring(0, indexAntes) + resp.Substring(indexDepois + 9);
            }


            //Transformando XML em OBJETO
            XmlDocument XmlTemp = new XmlDocument();
            XmlTemp.LoadXml(resp);

            //Exp. Removendo o campo inscricao municipal Erro XML vazio no final da sequencia
            if (XmlTemp != null)
            {
                XmlNodeList inscricoes = XmlTemp.GetElementsByTagName("InscricaoMunicipal");
                // XmlNodeList indexing returns null past the end, so a reply with fewer than three
                // InscricaoMunicipal elements skips this block.
                if (inscricoes[2] != null)
                {
                    // The third InscricaoMunicipal in document order is emptied. The two
                    // replacements below then remove an InscricaoMunicipal tag pair wherever it
                    // sits between </IdentificacaoTomador> and <RazaoSocial>.
                    inscricoes[2].InnerText = string.Empty;
                    resp = XmlTemp.OuterXml;
                    resp = resp.Replace("</IdentificacaoTomador><InscricaoMunicipal>", "</IdentificacaoTomador>");
                    resp = resp.Replace("</InscricaoMunicipal><RazaoSocial>", "<RazaoSocial>");
                }
            }
            return resp;
		}


		/// <summary>
		/// Builds the fixed reply used when the service call fails. The root is named after the
		/// operation plus Resposta in the NAMESPACE namespace, with Situacao 2 and one E99 message
		/// pointing at the integration log. Example: CancelarNfse gives a CancelarNfseResposta
		/// root.
		/// </summary>
		private string XMLErro(string operacao)
		{
			return "<"+operacao+"Resposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Situacao>2</Situacao><ListaMensagemRetorno><MensagemRetorno><Codigo>E99</Codigo><Mensagem>Erro acesso a prefeitura</Mensagem><Correcao>Verificar log do integrador</Correcao></MensagemRetorno></ListaMensagemRetorno></"+operacao+"Resposta>";
		}

		#endregion
	}
}
