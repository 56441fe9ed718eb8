/*
 * Maps an integrity rule set as the inherited RuleSet content plus a flat list of IntegrityRule
 * elements. An empty subclass is mapped to the same root name, and the property and the get/set
 * methods all read and write the same field.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

namespace R2ML
{
	#region IntegrityRuleSet
	[System.Xml.Serialization.XmlRootAttribute("IntegrityRuleSet", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	public class IntegrityRuleSetType : RuleSet {
		
		/// <summary>
		/// Each IntegrityRule child element becomes one array entry in document order, with no
		/// wrapper element.
		/// </summary>
		[XmlElement("IntegrityRule", typeof(IntegrityRule))]
		public IntegrityRule[] integrityRule;

		#region auto-generated
		/// <summary>
		/// XmlIgnore keeps this accessor from producing a second copy of the same elements.
		/// </summary>
		[XmlIgnore]
		public IntegrityRule[] IntegrityRule {
			get {
				return integrityRule;
			}
			set {
				integrityRule = value;
			}
		}
		
		public IntegrityRule[] getIntegrityRule() {
			return this.integrityRule;
		}
		public void setIntegrityRule(IntegrityRule[] param) {
			this.integrityRule = param;
		}
		#endregion
	}
	#endregion
	
	#region IntegrityRuleSet anonymous
	/// <summary>
	/// The subclass adds nothing, so either class reads and writes the same XML.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	[System.Xml.Serialization.XmlRootAttribute("IntegrityRuleSet", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	public class IntegrityRuleSet : IntegrityRuleSetType {
	}
	#endregion
}
