/*
 * Maps a derivation rule set: the inherited RuleSet variables and attributes plus a flat list of
 * DerivationRule elements. Each accessor pair reads and writes the same public field.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

namespace R2ML
{
	#region DerivationRuleSet
	[System.Xml.Serialization.XmlRootAttribute("DerivationRuleSet", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	public class DerivationRuleSetType : RuleSet {
		
		/// <summary>
		/// Unwrapped list: each DerivationRule child becomes one array entry, with no container
		/// element around them.
		/// </summary>
		[XmlElement("DerivationRule", typeof(DerivationRule))]
		public DerivationRule[] derivationRule;

		#region auto-generated
		/// <summary>
		/// XmlIgnore keeps this accessor out of the XML, so the list is written only once, through
		/// the field.
		/// </summary>
		[XmlIgnore]
		public DerivationRule[] DerivationRule {
			get {
				return derivationRule;
			}
			set {
				derivationRule = value;
			}
		}
		
		public DerivationRule[] getDerivationRule() {
			return this.derivationRule;
		}
		public void setDerivationRule(DerivationRule[] param) {
			this.derivationRule = param;
		}
		#endregion
	}
	#endregion
}
