// Stand-in do web service ISS Digital da prefeitura, que não se pode ter aqui. Atende, em SOAP RPC, as seis
// operações que o plug-in chama (RecepcionarLoteRps, RecepcionarLoteRpsSincrono, ConsultarLoteRps,
// ConsultarNfsePorRps, ConsultarNfseFaixa e CancelarNfse), com lotes e NFS-e guardados em memória enquanto roda.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace IssDigital
{
	public class ServidorIssDigital
	{
		static readonly XNamespace NS = "http://www.abrasf.org.br/nfse.xsd";
		static readonly XNamespace SOAP = "http://schemas.xmlsoap.org/soap/envelope/";
		static readonly XNamespace XSI = "http://www.w3.org/2001/XMLSchema-instance";
		const string URN = "urn:uWebServiceIssDigitalIntf-IuWebServiceIssDigital";

		static readonly Dictionary<string, string> raizes = new Dictionary<string, string>
		{
			{ "RecepcionarLoteRps", "EnviarLoteRpsResposta" },
			{ "RecepcionarLoteRpsSincrono", "EnviarLoteRpsSincronoResposta" },
			{ "ConsultarLoteRps", "ConsultarLoteRpsResposta" },
			{ "ConsultarNfsePorRps", "ConsultarNfseRpsResposta" },
			{ "ConsultarNfseFaixa", "ConsultarNfseFaixaResposta" },
			{ "CancelarNfse", "CancelarNfseResposta" },
		};

		class Nota
		{
			public string Numero, Prestador, Rps;
			public XElement CompNfse;
			public bool Cancelada;
		}

		readonly HttpListener ouvinte = new HttpListener();
		readonly Dictionary<string, string> cadastro;
		readonly List<Nota> notas = new List<Nota>();
		readonly Dictionary<string, List<Nota>> lotes = new Dictionary<string, List<Nota>>();
		int ultimaNota, ultimoProtocolo;

		public static void Main(string[] args)
		{
			int porta = args.Length > 0 ? int.Parse(args[0]) : 8080;
			new ServidorIssDigital(porta).Iniciar();
			Console.WriteLine("ISS Digital (stand-in) atendendo em http://127.0.0.1:" + porta + "/");
			Thread.Sleep(Timeout.Infinite);
		}

		public ServidorIssDigital(int porta)
		{
			ouvinte.Prefixes.Add("http://127.0.0.1:" + porta + "/");
			cadastro = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cadastro.xml")).Root.Elements("Prestador")
				.ToDictionary(p => (string)p.Attribute("Cnpj"), p => (string)p.Attribute("RazaoSocial"));
		}

		public void Iniciar()
		{
			ouvinte.Start();
			new Thread(Atender) { IsBackground = true }.Start();
		}

		public void Parar()
		{
			ouvinte.Close();
		}

		void Atender()
		{
			while (true)
			{
				HttpListenerContext contexto;
				try { contexto = ouvinte.GetContext(); }
				catch (Exception) { return; }

				XElement corpo;
				contexto.Response.StatusCode = 200;
				try
				{
					XElement chamada = XDocument.Load(contexto.Request.InputStream).Root.Element(SOAP + "Body").Elements().First();
					string operacao = chamada.Name.LocalName;
					XElement retorno = Executar(operacao, (string)chamada.Element("Value"));
					corpo = new XElement((XNamespace)URN + (operacao + "Response"), new XAttribute(XNamespace.Xmlns + "NS1", URN),
						new XElement("return", new XAttribute(XSI + "type", "xsd:string"), retorno.ToString(SaveOptions.DisableFormatting)));
				}
				catch (Exception e)
				{
					contexto.Response.StatusCode = 500;
					corpo = new XElement(SOAP + "Fault", new XElement("faultcode", "SOAP-ENV:Server"), new XElement("faultstring", e.Message));
				}

				XElement envelope = new XElement(SOAP + "Envelope", new XAttribute(XNamespace.Xmlns + "SOAP-ENV", SOAP),
					new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"), new XAttribute(XNamespace.Xmlns + "xsi", XSI),
					new XElement(SOAP + "Body", new XAttribute(SOAP + "encodingStyle", "http://schemas.xmlsoap.org/soap/encoding/"), corpo));
				byte[] bytes = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
				contexto.Response.ContentType = "text/xml; charset=utf-8";
				contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
				contexto.Response.Close();
			}
		}

		XElement Executar(string operacao, string xml)
		{
			if (!raizes.ContainsKey(operacao))
				throw new NotSupportedException("Operacao nao atendida: " + operacao);
			string raiz = raizes[operacao];
			if (!AssinaturasConferem(xml))
				return Erro(raiz, "E11", "Assinatura invalida", "Assine o XML com o certificado do prestador");

			XElement pedido = XElement.Parse(xml);
			switch (operacao)
			{
				case "RecepcionarLoteRps":
				case "RecepcionarLoteRpsSincrono":
					return ReceberLote(raiz, pedido.Element(NS + "LoteRps"));
				case "ConsultarLoteRps":
					List<Nota> lote;
					if (!lotes.TryGetValue((string)pedido.Element(NS + "Protocolo"), out lote))
						return Erro(raiz, "E13", "Protocolo nao encontrado", "Informe o protocolo devolvido no envio do lote");
					return new XElement(NS + raiz, new XElement(NS + "Situacao", 4), new XElement(NS + "ListaNfse", lote.Select(n => n.CompNfse)));
				case "ConsultarNfsePorRps":
					string rps = ChaveRps(CpfCnpj(pedido.Element(NS + "Prestador")), pedido.Element(NS + "IdentificacaoRps"));
					Nota nota = notas.FirstOrDefault(n => n.Rps == rps);
					return nota == null ? Erro(raiz, "E14", "RPS nao encontrado", "Confira numero, serie e tipo do RPS") : new XElement(NS + raiz, nota.CompNfse);
				case "ConsultarNfseFaixa":
					string prestador = CpfCnpj(pedido.Element(NS + "Prestador"));
					XElement faixa = pedido.Element(NS + "Faixa");
					long inicial = Sequencia((string)faixa.Element(NS + "NumeroNfseInicial"));
					long final = faixa.Element(NS + "NumeroNfseFinal") == null ? inicial : Sequencia((string)faixa.Element(NS + "NumeroNfseFinal"));
					List<Nota> achadas = notas.Where(n => n.Prestador == prestador && Sequencia(n.Numero) >= inicial && Sequencia(n.Numero) <= final).ToList();
					return achadas.Count == 0 ? Erro(raiz, "E15", "NFS-e nao encontrada", "Confira o numero da NFS-e")
						: new XElement(NS + raiz, new XElement(NS + "ListaNfse", achadas.Select(n => n.CompNfse)));
				default:
					return Cancelar(raiz, pedido.Element(NS + "Pedido").Element(NS + "InfPedidoCancelamento"));
			}
		}

		XElement ReceberLote(string raiz, XElement loteRps)
		{
			List<XElement> declaracoes = loteRps.Descendants(NS + "InfDeclaracaoPrestacaoServico").ToList();
			HashSet<string> recebidos = new HashSet<string>(notas.Select(n => n.Rps));
			foreach (XElement inf in declaracoes)
			{
				XElement prestador = inf.Element(NS + "Prestador");
				if (string.IsNullOrEmpty((string)prestador.Element(NS + "Senha")) || string.IsNullOrEmpty((string)prestador.Element(NS + "FraseSecreta")))
					return Erro(raiz, "E01", "Senha ou frase secreta do prestador nao informada", "Informe Senha e FraseSecreta do prestador");
				if (!cadastro.ContainsKey(CpfCnpj(prestador)))
					return Erro(raiz, "E12", "Prestador nao cadastrado no municipio", "Confira o CNPJ do prestador");
				if (!recebidos.Add(ChaveRps(CpfCnpj(prestador), inf.Element(NS + "Rps").Element(NS + "IdentificacaoRps"))))
					return Erro(raiz, "E10", "RPS ja informado", "Envie um RPS com outro numero");
			}

			List<Nota> lote = new List<Nota>();
			foreach (XElement inf in declaracoes)
				lote.Add(Emitir(inf));
			string protocolo = (++ultimoProtocolo).ToString();
			lotes[protocolo] = lote;
			notas.AddRange(lote);

			XElement resposta = new XElement(NS + raiz, new XElement(NS + "NumeroLote", (string)loteRps.Element(NS + "NumeroLote")),
				new XElement(NS + "DataRecebimento", DateTime.Now.ToString("s")), new XElement(NS + "Protocolo", protocolo));
			if (raiz == "EnviarLoteRpsSincronoResposta")
				resposta.Add(new XElement(NS + "ListaNfse", lote.Select(n => n.CompNfse)));
			return resposta;
		}

		/// <summary>
		/// Emite a NFS-e de um RPS: número com a letra do ambiente (P em produção, T em homologação), valores
		/// calculados do serviço e a declaração do RPS sem Senha, FraseSecreta e Producao.
		/// </summary>
		Nota Emitir(XElement inf)
		{
			XElement valores = inf.Element(NS + "Servico").Element(NS + "Valores");
			Func<string, decimal> valor = nome => (decimal?)valores.Element(NS + nome) ?? 0;
			decimal baseCalculo = valor("ValorServicos") - valor("ValorDeducoes") - valor("DescontoIncondicionado");
			decimal iss = Math.Round(baseCalculo * valor("Aliquota") / 100, 2);
			decimal retido = (string)inf.Element(NS + "Servico").Element(NS + "IssRetido") == "1" ? iss : 0;
			decimal liquido = valor("ValorServicos") - valor("ValorPis") - valor("ValorCofins") - valor("ValorInss") - valor("ValorIr")
				- valor("ValorCsll") - valor("OutrasRetencoes") - retido - valor("DescontoIncondicionado") - valor("DescontoCondicionado");

			XElement prestador = inf.Element(NS + "Prestador");
			XElement declaracao = new XElement(NS + "DeclaracaoPrestacaoServico", inf.Elements().Where(e => e.Name.Namespace == NS && e.Name != NS + "Producao"));
			declaracao.Element(NS + "Prestador").Elements().Where(e => e.Name == NS + "Senha" || e.Name == NS + "FraseSecreta").Remove();

			string numero = ((string)inf.Element(NS + "Producao") == "1" ? "P" : "T") + (++ultimaNota).ToString("D5");
			XElement comp = new XElement(NS + "CompNfse", new XElement(NS + "Nfse", new XElement(NS + "InfNfse", new XAttribute("Id", numero),
				new XElement(NS + "Numero", numero),
				new XElement(NS + "CodigoVerificacao", Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper()),
				new XElement(NS + "DataEmissao", DateTime.Now.ToString("s")),
				new XElement(NS + "ValoresNfse", new XElement(NS + "BaseCalculo", baseCalculo), valores.Element(NS + "Aliquota"),
					new XElement(NS + "ValorIss", iss), new XElement(NS + "ValorLiquidoNfse", liquido)),
				new XElement(NS + "PrestadorServico", new XElement(NS + "IdentificacaoPrestador", declaracao.Element(NS + "Prestador").Elements()),
					new XElement(NS + "RazaoSocial", cadastro[CpfCnpj(prestador)])),
				declaracao)));
			return new Nota { Numero = numero, Prestador = CpfCnpj(prestador), Rps = ChaveRps(CpfCnpj(prestador), inf.Element(NS + "Rps").Element(NS + "IdentificacaoRps")), CompNfse = comp };
		}

		XElement Cancelar(string raiz, XElement infPedido)
		{
			XElement identificacao = infPedido.Element(NS + "IdentificacaoNfse");
			string prestador = CpfCnpj(identificacao);
			long sequencia = Sequencia((string)identificacao.Element(NS + "Numero"));
			Nota nota = notas.FirstOrDefault(n => n.Prestador == prestador && Sequencia(n.Numero) == sequencia);
			if (nota == null)
				return Erro(raiz, "E15", "NFS-e nao encontrada", "Confira o numero da NFS-e");
			if (nota.Cancelada)
				return Erro(raiz, "E16", "NFS-e ja cancelada", "Nada a fazer");
			nota.Cancelada = true;

			XElement confirmado = new XElement(infPedido);
			confirmado.Element(NS + "IdentificacaoNfse").Element(NS + "Numero").ReplaceWith(new XElement(NS + "NumeroNfse", nota.Numero));
			return new XElement(NS + raiz, new XElement(NS + "RetCancelamento", new XElement(NS + "NfseCancelamento", new XAttribute("versao", "2.01"),
				new XElement(NS + "Confirmacao", new XElement(NS + "Pedido", confirmado), new XElement(NS + "DataHora", DateTime.Now.ToString("s"))))));
		}

		static XElement Erro(string raiz, string codigo, string mensagem, string correcao)
		{
			return new XElement(NS + raiz, new XElement(NS + "ListaMensagemRetorno", new XElement(NS + "MensagemRetorno",
				new XElement(NS + "Codigo", codigo), new XElement(NS + "Mensagem", mensagem), new XElement(NS + "Correcao", correcao))));
		}

		static string CpfCnpj(XElement dono)
		{
			return (string)dono.Element(NS + "CpfCnpj").Elements().First();
		}

		static string ChaveRps(string prestador, XElement identificacaoRps)
		{
			return prestador + "|" + ((string)identificacaoRps.Element(NS + "Numero")).TrimStart('0') + "|"
				+ (string)identificacaoRps.Element(NS + "Serie") + "|" + (string)identificacaoRps.Element(NS + "Tipo");
		}

		/// <summary>O número de uma NFS-e é lido no que segue o seu primeiro caractere (a letra do ambiente).</summary>
		static long Sequencia(string numero)
		{
			return long.Parse(numero.Substring(1));
		}

		/// <summary>Confere cada Signature do pedido com o certificado do seu KeyInfo.</summary>
		static bool AssinaturasConferem(string xml)
		{
			XmlDocument documento = new XmlDocument();
			documento.PreserveWhitespace = true;
			documento.LoadXml(xml);
			foreach (XmlElement elemento in documento.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl))
			{
				SignedXmlPorId assinatura = new SignedXmlPorId(documento);
				try
				{
					assinatura.LoadXml(elemento);
					X509Certificate2 certificado = assinatura.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(d => d.Certificates.Cast<X509Certificate2>()).First();
					if (!assinatura.CheckSignature(certificado, true))
						return false;
				}
				catch (Exception)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>Os Id dos schemas de NFS-e são textos quaisquer: a referência acha o elemento pelo atributo Id.</summary>
		class SignedXmlPorId : SignedXml
		{
			public SignedXmlPorId(XmlDocument documento) : base(documento) { }

			public override XmlElement GetIdElement(XmlDocument documento, string id)
			{
				return documento.SelectNodes("//*[@Id]").Cast<XmlElement>().FirstOrDefault(e => e.GetAttribute("Id") == id);
			}
		}
	}
}
