/*
 * Declares the deontic integrity rule as two classes mapped to the same R2ML element name and
 * namespace: a Type class deriving from IntegrityRule and an empty subclass of it. Neither adds
 * members, so both carry only the inherited ruleID attribute.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

namespace R2ML
{
	#region DeonticIntegrityRule
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	[System.Xml.Serialization.XmlRootAttribute("DeonticIntegrityRule", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	public class DeonticIntegrityRuleType : IntegrityRule {
	}
	#endregion
	
	#region DeonticIntegrityRule anonymous
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	[System.Xml.Serialization.XmlRootAttribute("DeonticIntegrityRule", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	public class DeonticIntegrityRule : DeonticIntegrityRuleType {
	}
	#endregion
}
