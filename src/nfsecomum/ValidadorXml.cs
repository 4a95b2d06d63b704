using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace nfsecomum
{
	public static class ValidadorXml
	{
		/// <summary>
		/// Valida o documento contra o schema xsdArquivo, procurado ao lado do programa. Qualquer erro ou
		/// aviso do schema (um elemento que ele não declara, por exemplo) levanta uma exceção com as mensagens.
		/// </summary>
		public static void ValidaXML(string ns, string xsdArquivo, XmlDocument documento)
		{
			XmlReaderSettings config = new XmlReaderSettings();
			config.ValidationType = ValidationType.Schema;
			config.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
			config.Schemas.Add(ns, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, xsdArquivo));
			StringBuilder erros = new StringBuilder();
			config.ValidationEventHandler += (origem, e) => erros.AppendLine(e.Message);

			using (XmlReader leitor = XmlReader.Create(new XmlNodeReader(documento), config))
				while (leitor.Read()) { }

			if (erros.Length > 0)
				throw new XmlSchemaValidationException("XML invalido para " + xsdArquivo + ":\r\n" + erros);
		}
	}
}
