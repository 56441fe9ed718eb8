/*
 * Maps the rule base root element and the classification atom shared by postconditions. The rule
 * base holds one reaction rule set and writes a schemaLocation attribute.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

namespace R2ML
{
	#region ObjectClassificationAtom
	public class ObjectClassificationAtom {
				
		private string _classID;
		[XmlAttribute("classID")]
		public string classID {
		    get {
		       return this._classID;
		    }
		    
		    set {
		       this._classID = value;
		    }
		}
		
		/// <summary>
		/// The wrapper element takes the field name, arguements, with one ObjectVariable child per
		/// entry.
		/// </summary>
		[XmlArrayItem("ObjectVariable")]
		public ObjectVariable[] arguements;

	}
	#endregion
	
	#region RuleBase
	[System.Xml.Serialization.XmlRootAttribute("RuleBase", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	public class RuleBase {
				
		[XmlElement("ReactionRuleSet", typeof(ReactionRuleSet))]
		public ReactionRuleSet ruleSet;
		
		/// <summary>
		/// The field initializer sets a default, so each serialized rule base carries this
		/// xsi:schemaLocation unless the value is changed.
		/// </summary>
		[XmlAttribute(AttributeName="schemaLocation", Namespace="http://www.w3.org/2001/XMLSchema-instance")]
		public string schemaLocation = "http://www.rewerse.net/I1/2006/R2ML http://oxygen.informatik.tu-cottbus.de/R2ML/0.4/R2ML.xsd";

	}
	#endregion
}
