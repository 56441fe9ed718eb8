/*
 * Declares the production rule as a Type class deriving from Rule and an empty subclass, both
 * mapped to the same R2ML root element name. Neither adds members beyond the inherited ruleID
 * attribute.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

namespace R2ML
{
	#region ProductionRule
	[System.Xml.Serialization.XmlRootAttribute("ProductionRule", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	public class ProductionRuleType : Rule {
	}
	#endregion

	#region ProductionRule anonymous
	[System.Xml.Serialization.XmlRootAttribute("ProductionRule", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	public class ProductionRule : ProductionRuleType {
	}
	#endregion
}
