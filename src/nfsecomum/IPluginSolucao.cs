/*
 * Defines the calls the integrator makes on each municipal plug-in. Results come back through ref
 * string parameters, not return values, so callers pass variables. Each Beltaro operation takes an
 * nfsetipos envelope, a target URL and a certificate; Program passes null when no pfx is given.
 */
using System.Security.Cryptography.X509Certificates;
using nfsetipos;

namespace nfsecomum
{
	/// <summary>
	/// A superfície pela qual o integrador chama cada plug-in de prefeitura.
	/// </summary>
	public interface IPluginSolucao
	{
		void RetornaURLs(ref string producao, ref string homologacao);
		void Versao(ref string versao);
		void BeltaroEnviarLoteRps(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
		/// <summary>
		/// Only the synchronous send takes tentativas and intervalo; Program passes 1 and 0.
		/// </summary>
		void BeltaroEnviarLoteRpsSincrono(BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta);
		void BeltaroConsultarLoteRps(BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
		void BeltaroConsultarNfseRps(BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
		void BeltaroConsultarNfse(BeltaroConsultarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
		void BeltaroCancelarNfse(BeltaroCancelarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
	}
}
