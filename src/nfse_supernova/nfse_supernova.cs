/*
 * Maps the provider's request and response XML onto classes for XmlSerializer, all in the abrasf
 * nfse namespace. The *Envio classes are serializable roots for outgoing requests, the *Resposta
 * classes are roots for replies, and the tc* classes form the nested content. Optional value-type
 * elements are controlled by paired ...Specified flags, and choice elements are held in object
 * fields whose runtime type picks the element name. The type names repeat those in nfsetipos but
 * are separate CLR types with some different fields, so data passes between the two only by
 * copying member by member.
 */
using System;
using System.Xml.Serialization;

// As mensagens e os tipos do provedor (ISS Digital), no formato do schema nfse_supernova.xsd.
namespace nfse_supernova
{
	/// <summary>
	/// Names which element tcCpfCnpj.Item is written as. IncludeInSchema=false keeps the enum out
	/// of any generated schema.
	/// </summary>
	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd", IncludeInSchema = false)]
	public enum ItemChoiceType { Cnpj, Cpf }

	/// <summary>
	/// Each value names the element for the entry at the same index in EnviarLoteRpsResposta.Items.
	/// </summary>
	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd", IncludeInSchema = false)]
	public enum ItemsChoiceType3 { DataRecebimento, ListaMensagemRetorno, NumeroLote, Protocolo }

	/// <summary>
	/// XmlRoot lets this class be serialized as a whole document. The root element takes the class
	/// name, EnviarLoteRpsEnvio.
	/// </summary>
	[XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class EnviarLoteRpsEnvio
	{
		public tcLoteRps LoteRps;
	}

	[XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class ConsultarLoteRpsEnvio
	{
		public tcIdentificacaoPrestador Prestador;
		public string Protocolo;
	}

	[XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class ConsultarNfseRpsEnvio
	{
		public tcIdentificacaoRps IdentificacaoRps;
		public tcIdentificacaoPrestador Prestador;
	}

	[XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class ConsultarNfseFaixaEnvio
	{
		public tcIdentificacaoPrestador Prestador;
		public ConsultarNfseFaixaEnvioFaixa Faixa;
		/// <summary>
		/// Pagina is a string, so it is written exactly as set, and a null value produces no
		/// element.
		/// </summary>
		public string Pagina;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class ConsultarNfseFaixaEnvioFaixa
	{
		public string NumeroNfseInicial;
		public string NumeroNfseFinal;
	}

	[XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class CancelarNfseEnvio
	{
		public tcPedidoCancelamento Pedido;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcCpfCnpj
	{
		/// <summary>
		/// The serializer writes Item as Cnpj or Cpf according to ItemElementName. The enum
		/// defaults to Cnpj (0), so a new object with only Item set is written as Cnpj. For
		/// example, Item="123" with ItemElementName=Cpf is written as &lt;Cpf&gt;123&lt;/Cpf&gt;.
		/// </summary>
		[XmlElement("Cnpj", typeof(string))]
		[XmlElement("Cpf", typeof(string))]
		[XmlChoiceIdentifier("ItemElementName")]
		public string Item;
		[XmlIgnore]
		public ItemChoiceType ItemElementName;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcLoteRps
	{
		/// <summary>
		/// Id and versao are attributes of LoteRps; a null value leaves its attribute out.
		/// </summary>
		[XmlAttribute]
		public string Id;
		[XmlAttribute]
		public string versao;
		public string NumeroLote;
		public tcCpfCnpj CpfCnpj;
		public string InscricaoMunicipal;
		/// <summary>
		/// QuantidadeRps is always written, even when it is 0. Nothing here derives it from
		/// ListaRps, so whoever fills the lot must keep it equal to the number of Rps.
		/// </summary>
		public int QuantidadeRps;
		/// <summary>
		/// A ListaRps wrapper holds one Rps element per array entry. A null array writes no
		/// ListaRps; an empty array writes an empty one.
		/// </summary>
		[XmlArrayItem("Rps")]
		public tcDeclaracaoPrestacaoServico[] ListaRps;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcDeclaracaoPrestacaoServico
	{
		public tcInfDeclaracaoPrestacaoServico InfDeclaracaoPrestacaoServico;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcInfDeclaracaoPrestacaoServico
	{
		public tcInfRps Rps;
		/// <summary>
		/// DataType "date" writes only the date part, for example 2020-01-31, and drops any time of
		/// day.
		/// </summary>
		[XmlElement(DataType = "date")]
		public DateTime Competencia;
		public tcDadosServico Servico;
		public tcIdentificacaoPrestador Prestador;
		public tcDadosTomador Tomador;
		public tcDadosIntermediario Intermediario;
		public sbyte RegimeEspecialTributacao;
		/// <summary>
		/// RegimeEspecialTributacao is written only when this flag is true, and reading sets the
		/// flag when the element is present. Leaving it false omits the element even if the value
		/// is non-zero.
		/// </summary>
		[XmlIgnore]
		public bool RegimeEspecialTributacaoSpecified;
		/// <summary>
		/// These sbyte fields have no Specified flag, so they are always written and default to 0.
		/// </summary>
		public sbyte OptanteSimplesNacional;
		public sbyte IncentivoFiscal;
		public sbyte Producao;
	}

	/// <summary>
	/// This class has no members, so a non-null Intermediario serializes as an empty element.
	/// </summary>
	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcDadosIntermediario
	{
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcInfRps
	{
		[XmlAttribute]
		public string Id;
		public tcIdentificacaoRps IdentificacaoRps;
		[XmlElement(DataType = "date")]
		public DateTime DataEmissao;
		public sbyte Status;
		/// <summary>
		/// RpsSubstituido is a reference, so leaving it null omits the element.
		/// </summary>
		public tcIdentificacaoRps RpsSubstituido;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcIdentificacaoRps
	{
		public string Numero;
		public string Serie;
		public sbyte Tipo;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcDadosServico
	{
		public tcValoresDeclaracaoServico Valores;
		public sbyte IssRetido;
		public sbyte ResponsavelRetencao;
		[XmlIgnore]
		public bool ResponsavelRetencaoSpecified;
		public string ItemListaServico;
		/// <summary>
		/// Here CodigoCnae is a string, while in nfsetipos it is an int. Either way, it is emitted
		/// only when CodigoCnaeSpecified is true.
		/// </summary>
		public string CodigoCnae;
		[XmlIgnore]
		public bool CodigoCnaeSpecified;
		public string CodigoTributacaoMunicipio;
		public string Discriminacao;
		/// <summary>
		/// CodigoMunicipio has no Specified flag and is always written; MunicipioIncidencia below
		/// is written only when its flag is set.
		/// </summary>
		public int CodigoMunicipio;
		public string CodigoPais;
		public sbyte ExigibilidadeISS;
		public int MunicipioIncidencia;
		[XmlIgnore]
		public bool MunicipioIncidenciaSpecified;
		public string NumeroProcesso;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcValoresDeclaracaoServico
	{
		/// <summary>
		/// Only ValorServicos is always written. Every other amount needs its ...Specified flag, so
		/// ValorIss=12.5 with ValorIssSpecified=false produces no ValorIss element.
		/// </summary>
		public decimal ValorServicos;
		public decimal ValorDeducoes;
		[XmlIgnore]
		public bool ValorDeducoesSpecified;
		public decimal ValorPis;
		[XmlIgnore]
		public bool ValorPisSpecified;
		public decimal ValorCofins;
		[XmlIgnore]
		public bool ValorCofinsSpecified;
		public decimal ValorInss;
		[XmlIgnore]
		public bool ValorInssSpecified;
		public decimal ValorIr;
		[XmlIgnore]
		public bool ValorIrSpecified;
		public decimal ValorCsll;
		[XmlIgnore]
		public bool ValorCsllSpecified;
		public decimal OutrasRetencoes;
		[XmlIgnore]
		public bool OutrasRetencoesSpecified;
		public decimal ValorIss;
		[XmlIgnore]
		public bool ValorIssSpecified;
		public decimal Aliquota;
		[XmlIgnore]
		public bool AliquotaSpecified;
		public decimal DescontoIncondicionado;
		[XmlIgnore]
		public bool DescontoIncondicionadoSpecified;
		public decimal DescontoCondicionado;
		[XmlIgnore]
		public bool DescontoCondicionadoSpecified;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcIdentificacaoPrestador
	{
		public tcCpfCnpj CpfCnpj;
		public string InscricaoMunicipal;
		/// <summary>
		/// Senha and FraseSecreta exist only in this namespace's prestador identification; the
		/// nfsetipos version has just CpfCnpj and InscricaoMunicipal.
		/// </summary>
		public string Senha;
		public string FraseSecreta;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcDadosTomador
	{
		public tcIdentificacaoTomador IdentificacaoTomador;
		public string RazaoSocial;
		public tcEndereco Endereco;
		public tcContato Contato;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcIdentificacaoTomador
	{
		public tcCpfCnpj CpfCnpj;
		public string InscricaoMunicipal;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcEndereco
	{
		public string Endereco;
		public string Numero;
		public string Complemento;
		public string Bairro;
		public int CodigoMunicipio;
		/// <summary>
		/// With CodigoMunicipioSpecified or CodigoPaisSpecified false, the matching int is left out
		/// even when it is non-zero.
		/// </summary>
		[XmlIgnore]
		public bool CodigoMunicipioSpecified;
		public string Uf;
		public int CodigoPais;
		[XmlIgnore]
		public bool CodigoPaisSpecified;
		public string Cep;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcContato
	{
		public string Telefone;
		public string Email;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcPedidoCancelamento
	{
		public tcInfPedidoCancelamento InfPedidoCancelamento;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcInfPedidoCancelamento
	{
		[XmlAttribute]
		public string Id;
		public tcIdentificacaoNfse IdentificacaoNfse;
		public sbyte CodigoCancelamento;
		/// <summary>
		/// CodigoCancelamento is emitted only when this flag is set.
		/// </summary>
		[XmlIgnore]
		public bool CodigoCancelamentoSpecified;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcIdentificacaoNfse
	{
		public string Numero;
		public tcCpfCnpj CpfCnpj;
		public string InscricaoMunicipal;
		/// <summary>
		/// Unlike in tcEndereco, CodigoMunicipio here has no Specified flag and is always written.
		/// </summary>
		public int CodigoMunicipio;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcMensagemRetorno
	{
		public string Codigo;
		public string Mensagem;
		public string Correcao;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class ListaMensagemRetorno
	{
		[XmlElement("MensagemRetorno")]
		public tcMensagemRetorno[] MensagemRetorno;
	}

	[XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class EnviarLoteRpsResposta
	{
		/// <summary>
		/// Items and ItemsElementName are parallel arrays: entry i of ItemsElementName names the
		/// element for Items[i]. For example, Items {"10", "P1"} with names {NumeroLote, Protocolo}
		/// writes &lt;NumeroLote&gt;10&lt;/NumeroLote&gt;&lt;Protocolo&gt;P1&lt;/Protocolo&gt;.
		/// Both arrays must have the same length, and each value must be of the type declared for
		/// its name, such as DateTime for DataRecebimento.
		/// </summary>
		[XmlElement("DataRecebimento", typeof(DateTime))]
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		[XmlElement("NumeroLote", typeof(string))]
		[XmlElement("Protocolo", typeof(string))]
		[XmlChoiceIdentifier("ItemsElementName")]
		public object[] Items;
		[XmlIgnore]
		public ItemsChoiceType3[] ItemsElementName;
	}

	[XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class ConsultarLoteRpsResposta
	{
		/// <summary>
		/// Situacao has no Specified flag, so it is always present in the serialized form.
		/// </summary>
		public sbyte Situacao;
		/// <summary>
		/// Item holds exactly one of these three types. No choice identifier is needed because each
		/// element maps to a distinct CLR type, so the object's runtime type selects the element.
		/// This version allows ListaMensagemRetornoLote; the nfsetipos version does not.
		/// </summary>
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		[XmlElement("ListaMensagemRetornoLote", typeof(ListaMensagemRetornoLote))]
		[XmlElement("ListaNfse", typeof(ConsultarLoteRpsRespostaListaNfse))]
		public object Item;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class ConsultarLoteRpsRespostaListaNfse
	{
		[XmlElement("CompNfse")]
		public tcCompNfse[] CompNfse;
	}

	[XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class ConsultarNfseRpsResposta
	{
		/// <summary>
		/// The reply is either a CompNfse or a ListaMensagemRetorno. After reading, the runtime
		/// type of Item tells which one arrived.
		/// </summary>
		[XmlElement("CompNfse", typeof(tcCompNfse))]
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		public object Item;
	}

	[XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class ConsultarNfseFaixaResposta
	{
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		[XmlElement("ListaNfse", typeof(ConsultarNfseFaixaRespostaListaNfse))]
		public object Item;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class ConsultarNfseFaixaRespostaListaNfse
	{
		[XmlElement("CompNfse")]
		public tcCompNfse[] CompNfse;
	}

	[XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class CancelarNfseResposta
	{
		/// <summary>
		/// A cancellation reply carries either error messages or a tcRetCancelamento, chosen by the
		/// runtime type of Item.
		/// </summary>
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		[XmlElement("RetCancelamento", typeof(tcRetCancelamento))]
		public object Item;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcRetCancelamento
	{
		/// <summary>
		/// Each NfseCancelamento is written directly under RetCancelamento, with no extra wrapper
		/// element.
		/// </summary>
		[XmlElement("NfseCancelamento")]
		public tcCancelamentoNfse[] NfseCancelamento;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcCancelamentoNfse
	{
		public tcConfirmacaoCancelamento Confirmacao;
		[XmlAttribute]
		public string versao;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcConfirmacaoCancelamento
	{
		public tcPedidoCancelamento Pedido;
		/// <summary>
		/// DataHora has no DataType, so it keeps the time of day, unlike the date-only fields.
		/// </summary>
		public DateTime DataHora;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcCompNfse
	{
		public tcNfse Nfse;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcNfse
	{
		public tcInfNfse InfNfse;
		[XmlAttribute]
		public string versao;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcInfNfse
	{
		[XmlAttribute]
		public string Id;
		public string Numero;
		public string CodigoVerificacao;
		/// <summary>
		/// DataEmissao here is a full dateTime, while tcInfRps.DataEmissao is date-only.
		/// </summary>
		public DateTime DataEmissao;
		public tcValoresNfse ValoresNfse;
		/// <summary>
		/// ValorCredito is written only when ValorCreditoSpecified is true.
		/// </summary>
		public decimal ValorCredito;
		[XmlIgnore]
		public bool ValorCreditoSpecified;
		/// <summary>
		/// In this namespace the provider's address is nested in PrestadorServico/Endereco;
		/// nfsetipos has a flat EnderecoPrestadorServico instead.
		/// </summary>
		public tcDadosPrestador PrestadorServico;
		public tcIdentificacaoOrgaoGerador OrgaoGerador;
		public tcDeclaracaoPrestacaoServico DeclaracaoPrestacaoServico;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcValoresNfse
	{
		public decimal BaseCalculo;
		[XmlIgnore]
		public bool BaseCalculoSpecified;
		public decimal Aliquota;
		[XmlIgnore]
		public bool AliquotaSpecified;
		public decimal ValorIss;
		[XmlIgnore]
		public bool ValorIssSpecified;
		/// <summary>
		/// ValorLiquidoNfse is the only amount in this class with no Specified flag, so it is
		/// always written.
		/// </summary>
		public decimal ValorLiquidoNfse;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcIdentificacaoOrgaoGerador
	{
		public int CodigoMunicipio;
		public string Uf;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcDadosPrestador
	{
		public tcEndereco Endereco;
	}

	/// <summary>
	/// Lot-level messages carry only Codigo and Mensagem, with no Correcao.
	/// </summary>
	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class tcMensagemRetornoLote
	{
		public string Codigo;
		public string Mensagem;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class ListaMensagemRetornoLote
	{
		[XmlElement("MensagemRetorno")]
		public tcMensagemRetornoLote[] MensagemRetorno;
	}

	[XmlRoot(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class EnviarLoteRpsSincronoResposta
	{
		/// <summary>
		/// A synchronous reply holds one of three shapes, told apart by the runtime type of Item.
		/// </summary>
		[XmlElement("ListaMensagemRetorno", typeof(ListaMensagemRetorno))]
		[XmlElement("ListaMensagemRetornoLote", typeof(ListaMensagemRetornoLote))]
		[XmlElement("ListaNfse", typeof(EnviarLoteRpsSincronoRespostaListaNfse))]
		public object Item;
	}

	[XmlType(Namespace = "http://www.abrasf.org.br/nfse.xsd")]
	public class EnviarLoteRpsSincronoRespostaListaNfse
	{
		/// <summary>
		/// This ListaNfse holds a single CompNfse, not an array like the other ListaNfse classes.
		/// </summary>
		public tcCompNfse CompNfse;
	}
}
