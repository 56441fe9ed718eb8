/*
 * Declares the derivation rule as a Type class deriving from Rule and an empty subclass, both
 * mapped to the same R2ML root element name. Neither adds members, so each carries only the
 * inherited ruleID attribute.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

namespace R2ML
{
	#region DerivationRule
	[System.Xml.Serialization.XmlRootAttribute("DerivationRule", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	public class DerivationRuleType : Rule {
	}
	#endregion
	
	#region DerivationRule
	[System.Xml.Serialization.XmlRootAttribute("DerivationRule", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	public class DerivationRule : DerivationRuleType {
	}
	#endregion
}
