using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using nfsetipos;
using Xunit;

namespace plugin_supernova.Tests
{
	public class EnvioTests : TesteComServidor
	{
		[Fact]
		public void Versao_e_URLs_do_plugin()
		{
			string versao = null, producao = null, homologacao = null;
			plugin.Versao(ref versao);
			plugin.RetornaURLs(ref producao, ref homologacao);
			Assert.Equal("5", versao);
			// Production and homologation share one URL; only the http prefix is checked.
			Assert.StartsWith("http://", producao);
			Assert.Equal(producao, homologacao);
		}

		[Theory]
		[InlineData("/soap/IuWebServiceIssDigital", false)]
		[InlineData("/soap/IuWebServiceIssDigital", true)]
		[InlineData("/ouropreto.mg/soap/IuWebServiceIssDigital", true)]
		public void EnviarLoteRps_recebe_protocolo_por_qualquer_cliente(string caminho, bool assinado)
		{
			string resposta = null;
			plugin.BeltaroEnviarLoteRps(Amostra<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps"), url.Replace("/soap/IuWebServiceIssDigital", caminho),
				assinado ? Certificado() : null, ref resposta);
			XElement xml = XElement.Parse(resposta);
			Assert.Equal("1", (string)xml.Element(NS + "NumeroLote"));
			Assert.Equal("1", (string)xml.Element(NS + "Protocolo"));
			Assert.NotNull(xml.Element(NS + "DataRecebimento"));
		}

		[Fact]
		public void EnviarLoteRpsSincrono_assinado_devolve_a_nfse()
		{
			string resposta = null;
			plugin.BeltaroEnviarLoteRpsSincrono(Amostra<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps"), url, Certificado(), 1, 0, ref resposta);
			XElement xml = XElement.Parse(resposta);
			Assert.Equal("4", (string)xml.Element(NS + "Situacao"));
			Assert.Equal("000001", (string)xml.Descendants(NS + "InfNfse").First().Element(NS + "Numero"));
		}

		[Fact]
		public void Credenciais_vazias_respondem_sem_enviar()
		{
			// A blank Senha here and null Credenciais for the NFS-e query must both count as
			// missing.
			tcCredenciais vazias = new tcCredenciais { Usuario = "frase", Senha = " " };
			// This is the same unreachable address that gives E99 in the test below, so getting
			// the credentials message instead shows that nothing was sent.
			string fechada = "http://127.0.0.1:1/soap/IuWebServiceIssDigital";
			string[] respostas = new string[6];

			BeltaroEnviarLoteRpsEnvio lote = Amostra<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps");
			lote.Credenciais = vazias;
			plugin.BeltaroEnviarLoteRps(lote, fechada, null, ref respostas[0]);
			plugin.BeltaroEnviarLoteRpsSincrono(lote, fechada, null, 1, 0, ref respostas[1]);
			BeltaroConsultarLoteRpsEnvio consultaLote = Amostra<BeltaroConsultarLoteRpsEnvio>("ConsultarLoteRps");
			consultaLote.Credenciais = vazias;
			plugin.BeltaroConsultarLoteRps(consultaLote, fechada, null, ref respostas[2]);
			BeltaroConsultarNfseRpsEnvio consultaRps = Amostra<BeltaroConsultarNfseRpsEnvio>("ConsultarNfseRps");
			consultaRps.Credenciais = vazias;
			plugin.BeltaroConsultarNfseRps(consultaRps, fechada, null, ref respostas[3]);
			BeltaroConsultarNfseEnvio consultaNfse = Amostra<BeltaroConsultarNfseEnvio>("ConsultarNfse");
			consultaNfse.Credenciais = null;
			plugin.BeltaroConsultarNfse(consultaNfse, fechada, null, ref respostas[4]);
			BeltaroCancelarNfseEnvio cancelamento = Amostra<BeltaroCancelarNfseEnvio>("CancelarNfse");
			cancelamento.Credenciais = vazias;
			plugin.BeltaroCancelarNfse(cancelamento, fechada, null, ref respostas[5]);

			Assert.All(respostas, r => Assert.Contains("<Mensagem>Credenciais nao informadas</Mensagem>", r));
		}

		[Fact]
		public void Lote_fora_do_schema_nao_chega_ao_provedor()
		{
			BeltaroEnviarLoteRpsEnvio lote = Amostra<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps");
			// With Discriminacao removed from the second RPS, the plugin's schema check throws
			// before anything is posted.
			lote.EnviarLoteRpsEnvio.LoteRps.ListaRps[1].InfDeclaracaoPrestacaoServico.Servico.Discriminacao = null;
			Assert.Throws<XmlSchemaValidationException>(() => Enviar(lote, Certificado()));

			Assert.Equal("1", (string)Enviar(Amostra<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps"), null).Element(NS + "Protocolo"));
		}

		[Fact]
		public void Prefeitura_fora_do_ar_responde_E99()
		{
			string resposta = null;
			plugin.BeltaroEnviarLoteRps(Amostra<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps"), "http://127.0.0.1:1/soap", null, ref resposta);
			XElement xml = XElement.Parse(resposta);
			Assert.Equal("E99", (string)xml.Descendants(NS + "Codigo").Single());
			Assert.Equal("Erro acesso a prefeitura", Mensagens(xml));

			plugin.BeltaroConsultarNfseRps(Amostra<BeltaroConsultarNfseRpsEnvio>("ConsultarNfseRps"), "http://127.0.0.1:1/soap", null, ref resposta);
			Assert.Equal("Erro acesso a prefeitura", Mensagens(XElement.Parse(resposta)));
			plugin.BeltaroConsultarNfse(Amostra<BeltaroConsultarNfseEnvio>("ConsultarNfse"), "http://127.0.0.1:1/soap", null, ref resposta);
			Assert.Equal("Erro acesso a prefeitura", Mensagens(XElement.Parse(resposta)));
		}

		[Fact]
		public void Lote_recusado_traz_a_mensagem_do_provedor_na_mesma_instancia()
		{
			// The unsigned first send is stored.
			Assert.NotNull(Enviar(Amostra<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps"), null).Element(NS + "Protocolo"));

			Assert.Equal("RPS ja informado", Mensagens(Enviar(Amostra<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps"), Certificado())));

			string resposta = null;
			plugin.BeltaroEnviarLoteRpsSincrono(Amostra<BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps"), url, null, 1, 0, ref resposta);
			XElement sincrono = XElement.Parse(resposta);
			Assert.Equal("3", (string)sincrono.Element(NS + "Situacao"));
			Assert.Equal("RPS ja informado", Mensagens(sincrono));
		}
	}
}
