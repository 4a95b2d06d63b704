using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace nfsecomum
{
	public static class AssinadorXml
	{
		/// <summary>
		/// Assina cada elemento tag que tem o atributo atributoId: assinatura envelopada (RSA-SHA1, digest SHA-1,
		/// C14N) com referência "#" + o valor do atributo e o certificado no KeyInfo. A Signature vai para o
		/// elemento tagPai mais próximo acima do assinado, ou para o pai do assinado quando tagPai é null.
		/// </summary>
		public static void AssinaXML(X509Certificate2 certificado, string tag, string atributoId, string tagPai, ref XmlDocument documento)
		{
			List<XmlElement> elementos = new List<XmlElement>();
			foreach (XmlElement elemento in documento.GetElementsByTagName(tag))
				if (elemento.HasAttribute(atributoId))
					elementos.Add(elemento);

			foreach (XmlElement elemento in elementos)
			{
				SignedXmlPorAtributo assinatura = new SignedXmlPorAtributo(documento, atributoId);
				assinatura.SigningKey = certificado.PrivateKey;
				assinatura.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;

				Reference referencia = new Reference("#" + elemento.GetAttribute(atributoId));
				referencia.DigestMethod = SignedXml.XmlDsigSHA1Url;
				referencia.AddTransform(new XmlDsigEnvelopedSignatureTransform());
				referencia.AddTransform(new XmlDsigC14NTransform());
				assinatura.AddReference(referencia);

				KeyInfo chave = new KeyInfo();
				chave.AddClause(new KeyInfoX509Data(certificado));
				assinatura.KeyInfo = chave;
				assinatura.ComputeSignature();

				XmlNode pai = elemento.ParentNode;
				while (tagPai != null && pai.Name != tagPai)
					pai = pai.ParentNode;
				pai.AppendChild(documento.ImportNode(assinatura.GetXml(), true));
			}
		}

		/// <summary>
		/// Acha o elemento referenciado pelo valor do atributo de Id, que nos schemas de NFS-e é um texto
		/// qualquer (o SignedXml padrão só aceita um NCName, e recusa ids como "1").
		/// </summary>
		private class SignedXmlPorAtributo : SignedXml
		{
			private readonly string atributoId;

			public SignedXmlPorAtributo(XmlDocument documento, string atributoId) : base(documento)
			{
				this.atributoId = atributoId;
			}

			public override XmlElement GetIdElement(XmlDocument documento, string id)
			{
				foreach (XmlElement elemento in documento.SelectNodes("//*[@" + atributoId + "]"))
					if (elemento.GetAttribute(atributoId) == id)
						return elemento;
				return null;
			}
		}
	}
}
