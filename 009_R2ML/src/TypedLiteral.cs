/*
 * Maps a literal as two qualified attributes in the R2ML namespace: its lexical value and the
 * datatypeID that types it. RuleFactory creates one per action parameter, pairing types[i] with
 * parameter[i].
 */
using System.Xml.Serialization;
using System.Xml.Schema;

namespace R2ML
{
	#region TypedLiteral
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	[XmlRootAttribute("TypedLiteral", Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	public class TypedLiteral {
		
		[XmlAttribute("datatypeID", Namespace="http://www.rewerse.net/I1/2006/R2ML", Form=XmlSchemaForm.Qualified)]
		public string datatypeID;
		
		[XmlAttribute("lexicalValue", Namespace="http://www.rewerse.net/I1/2006/R2ML", Form=XmlSchemaForm.Qualified)]
		public string lexicalValue;

	}
	#endregion
}
