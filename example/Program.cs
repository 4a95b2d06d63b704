// O papel do integrador que carrega o plug-in: cria plugins.plugin_supernova como IPluginSolucao, mostra a versão
// e as URLs e, quando pedido, chama uma operação com um pedido Beltaro…Envio lido de um arquivo XML.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using nfsecomum;
using nfsetipos;

namespace exemplo
{
	/// <summary>
	/// Command-line host for one plug-in. It prints the plug-in's version and URLs, then sends one
	/// request read from an XML file to the chosen operation and prints the response.
	/// </summary>
	class Program
	{
		/// <summary>
		/// The version and URLs are printed before the arguments are checked, so they appear even
		/// when no arguments are given.
		/// </summary>
		static int Main(string[] args)
		{
			IPluginSolucao plugin = new plugins.plugin_supernova();
			// These start as null because they are passed by ref and the plug-in is expected to
			// fill them.
			string versao = null, producao = null, homologacao = null;
			plugin.Versao(ref versao);
			plugin.RetornaURLs(ref producao, ref homologacao);
			Console.WriteLine("Versao: " + versao);
			Console.WriteLine("URL producao: " + producao);
			Console.WriteLine("URL homologacao: " + homologacao);
			if (args.Length < 3)
			{
				Console.WriteLine("Uso: exemplo.exe <operacao> <pedido.xml> <url> [certificado.pfx senha]");
				Console.WriteLine("Operacoes: EnviarLoteRps EnviarLoteRpsSincrono ConsultarLoteRps ConsultarNfseRps ConsultarNfse CancelarNfse");
				// With no arguments the usage text is informational and the exit code is 0; with
				// one or two arguments it is 1.
				return args.Length == 0 ? 0 : 1;
			}

			// The certificate is loaded only when both the pfx path and the password are present,
			// meaning five or more arguments. With exactly four, certificado stays null.
			X509Certificate2 certificado = args.Length > 4 ? new X509Certificate2(args[3], args[4]) : null;
			string resposta = null;
			// Each case reads args[1] as the envelope type that matches the operation. A file
			// whose root element belongs to another type makes the deserializer throw.
			switch (args[0])
			{
				case "EnviarLoteRps":
					plugin.BeltaroEnviarLoteRps(Ler<BeltaroEnviarLoteRpsEnvio>(args[1]), args[2], certificado, ref resposta);
					break;
				case "EnviarLoteRpsSincrono":
					// This call passes the fixed values 1 for tentativas and 0 for intervalo.
					plugin.BeltaroEnviarLoteRpsSincrono(Ler<BeltaroEnviarLoteRpsEnvio>(args[1]), args[2], certificado, 1, 0, ref resposta);
					break;
				case "ConsultarLoteRps":
					plugin.BeltaroConsultarLoteRps(Ler<BeltaroConsultarLoteRpsEnvio>(args[1]), args[2], certificado, ref resposta);
					break;
				case "ConsultarNfseRps":
					plugin.BeltaroConsultarNfseRps(Ler<BeltaroConsultarNfseRpsEnvio>(args[1]), args[2], certificado, ref resposta);
					break;
				case "ConsultarNfse":
					plugin.BeltaroConsultarNfse(Ler<BeltaroConsultarNfseEnvio>(args[1]), args[2], certificado, ref resposta);
					break;
				case "CancelarNfse":
					plugin.BeltaroCancelarNfse(Ler<BeltaroCancelarNfseEnvio>(args[1]), args[2], certificado, ref resposta);
					break;
				default:
					Console.WriteLine("Operacao desconhecida: " + args[0]);
					return 1;
			}
			// If the plug-in leaves resposta null, Console.WriteLine writes only an empty line.
			Console.WriteLine(resposta);
			return 0;
		}

		/// <summary>
		/// Ler opens the file and deserializes it as T. The root element must match T's XmlRoot
		/// name and namespace. The using block closes the stream even when Deserialize throws.
		/// </summary>
		static T Ler<T>(string arquivo)
		{
			using (Stream entrada = File.OpenRead(arquivo))
				return (T)new XmlSerializer(typeof(T)).Deserialize(entrada);
		}
	}
}
