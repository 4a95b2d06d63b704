using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.IO;
using nfsetipos;
using Xunit;

namespace plugin_supernova.Tests
{
	/// <summary>Consultas e cancelamento depois do envio do lote de dois RPS da amostra.</summary>
	public class ConsultaTests : TesteComServidor
	{
		public ConsultaTests()
		{
			Enviar(Amostra<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps"), Certificado());
		}

		[Fact]
		public void ConsultarLoteRps_devolve_todas_as_nfse_do_lote()
		{
			string resposta = null;
			plugin.BeltaroConsultarLoteRps(Amostra<BeltaroConsultarLoteRpsEnvio>("ConsultarLoteRps"), url, null, ref resposta);
			XElement xml = XElement.Parse(resposta);
			Assert.Equal("4", (string)xml.Element(NS + "Situacao"));
			Assert.Equal(new[] { "000001", "000002" }, xml.Descendants(NS + "InfNfse").Select(n => (string)n.Element(NS + "Numero")));
		}

		[Fact]
		public void ConsultarNfseRps_devolve_a_nfse_de_cada_rps_com_seus_valores()
		{
			BeltaroConsultarNfseRpsEnvio envio = Amostra<BeltaroConsultarNfseRpsEnvio>("ConsultarNfseRps");
			string resposta = null;
			plugin.BeltaroConsultarNfseRps(envio, url, null, ref resposta);
			XElement primeira = XElement.Parse(resposta).Descendants(NS + "InfNfse").Single();
			Assert.Equal("000001", (string)primeira.Element(NS + "Numero"));
			Assert.Equal("950.00", (string)primeira.Element(NS + "ValoresNfse").Element(NS + "ValorLiquidoNfse"));
			Assert.Equal("1", (string)primeira.Descendants(NS + "ResponsavelRetencao").Single());

			envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero = "2";
			plugin.BeltaroConsultarNfseRps(envio, url, null, ref resposta);
			XElement segunda = XElement.Parse(resposta).Descendants(NS + "InfNfse").Single();
			Assert.Equal("000002", (string)segunda.Element(NS + "Numero"));
			Assert.Equal("Padaria Central Ltda", (string)segunda.Descendants(NS + "RazaoSocial").Single());

			BeltaroEnviarLoteRpsEnvio lote = Amostra<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps");
			lote.EnviarLoteRpsEnvio.LoteRps.QuantidadeRps = 1;
			lote.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero = "3";
			lote.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.IdentificacaoTomador = null;
			Enviar(lote, null);
			envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero = "3";
			plugin.BeltaroConsultarNfseRps(envio, url, null, ref resposta);
			XElement tomador = XElement.Parse(resposta).Descendants(NS + "Tomador").Single();
			Assert.Equal("Maria da Silva", (string)tomador.Element(NS + "RazaoSocial"));
			Assert.Null(tomador.Element(NS + "IdentificacaoTomador"));
		}

		[Fact]
		public void ConsultarNfse_devolve_a_nfse_do_numero()
		{
			string resposta = null;
			plugin.BeltaroConsultarNfse(Amostra<BeltaroConsultarNfseEnvio>("ConsultarNfse"), url, null, ref resposta);
			XElement nfse = XElement.Parse(resposta).Element(NS + "ListaNfse").Descendants(NS + "InfNfse").Single();
			Assert.Equal("00001", (string)nfse.Element(NS + "Numero"));
			Assert.Equal("Maria da Silva", (string)nfse.Descendants(NS + "RazaoSocial").Single());
		}

		[Fact]
		public void CancelarNfse_assinado_confirma_uma_vez()
		{
			string resposta = null;
			plugin.BeltaroCancelarNfse(Amostra<BeltaroCancelarNfseEnvio>("CancelarNfse"), url, Certificado(), ref resposta);
			Assert.Equal("000001", (string)XElement.Parse(resposta).Descendants(NS + "IdentificacaoNfse").Single().Element(NS + "Numero"));

			nfse_supernova.CancelarNfseResposta confirmacao;
			// Deserializing the raw reply and running it through the plugin's converter checks
			// that the NFS-e number reaches the RetCancelamento type.
			using (StringReader leitor = new StringReader(resposta))
				confirmacao = (nfse_supernova.CancelarNfseResposta)new XmlSerializer(typeof(nfse_supernova.CancelarNfseResposta)).Deserialize(leitor);
			RetCancelamento convertido = (RetCancelamento)new plugins.plugin_supernova().ConverteCancelarNfseResposta(confirmacao).Item;
			Assert.Equal("000001", convertido.NfseCancelamento[0].Confirmacao.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero);

			plugin.BeltaroCancelarNfse(Amostra<BeltaroCancelarNfseEnvio>("CancelarNfse"), url, Certificado(), ref resposta);
			Assert.Equal("NFS-e ja cancelada", Mensagens(XElement.Parse(resposta)));
		}

		[Fact]
		public void Consultas_sem_resultado_trazem_a_mensagem_do_provedor()
		{
			string resposta = null;
			BeltaroConsultarLoteRpsEnvio lote = Amostra<BeltaroConsultarLoteRpsEnvio>("ConsultarLoteRps");
			lote.ConsultarLoteRpsEnvio.Protocolo = "999";
			plugin.BeltaroConsultarLoteRps(lote, url, null, ref resposta);
			Assert.Equal("Protocolo nao encontrado", Mensagens(XElement.Parse(resposta)));

			BeltaroConsultarNfseRpsEnvio rps = Amostra<BeltaroConsultarNfseRpsEnvio>("ConsultarNfseRps");
			// Only RPS 1 and 2 exist in this instance, so RPS 3 gives E14.
			rps.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero = "3";
			plugin.BeltaroConsultarNfseRps(rps, url, null, ref resposta);
			Assert.Equal("RPS nao encontrado", Mensagens(XElement.Parse(resposta)));

			BeltaroConsultarNfseEnvio nfse = Amostra<BeltaroConsultarNfseEnvio>("ConsultarNfse");
			nfse.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseInicial = "2026000000009";
			plugin.BeltaroConsultarNfse(nfse, url, null, ref resposta);
			Assert.Equal("NFS-e nao encontrada", Mensagens(XElement.Parse(resposta)));
		}
	}
}
