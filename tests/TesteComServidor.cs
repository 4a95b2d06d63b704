using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using System.Xml.Serialization;
using IssDigital;
using nfsecomum;
using nfsetipos;

namespace plugin_supernova.Tests
{
	/// <summary>
	/// Cada teste tem o seu stand-in ISS Digital numa porta livre do loopback e chama o plug-in como o integrador.
	/// </summary>
	public abstract class TesteComServidor : IDisposable
	{
		protected static readonly XNamespace NS = "http://www.abrasf.org.br/nfse.xsd";
		protected readonly IPluginSolucao plugin = new plugins.plugin_supernova();
		protected readonly string url;
		private readonly ServidorIssDigital servidor;

		protected TesteComServidor()
		{
			TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
			livre.Start();
			int porta = ((IPEndPoint)livre.LocalEndpoint).Port;
			livre.Stop();
			servidor = new ServidorIssDigital(porta);
			servidor.Iniciar();
			url = "http://127.0.0.1:" + porta + "/soap/IuWebServiceIssDigital";
		}

		public void Dispose()
		{
			servidor.Parar();
		}

		protected static T Amostra<T>(string nome)
		{
			using (Stream entrada = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "amostras", nome + ".xml")))
				return (T)new XmlSerializer(typeof(T)).Deserialize(entrada);
		}

		protected static X509Certificate2 Certificado()
		{
			return new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "teste.pfx"), "teste");
		}

		protected XElement Enviar(BeltaroEnviarLoteRpsEnvio envio, X509Certificate2 certificado)
		{
			string resposta = null;
			plugin.BeltaroEnviarLoteRps(envio, url, certificado, ref resposta);
			return XElement.Parse(resposta);
		}

		protected static string Mensagens(XElement resposta)
		{
			// Joins every Mensagem text with spaces, so a reply with a single error compares equal
			// to that error's message.
			return string.Join(" ", resposta.Descendants(NS + "Mensagem").Select(m => m.Value));
		}
	}
}
