using System.Xml.Serialization;
using System.Xml.Schema;

namespace R2ML
{
	#region ObjectClassificationAtom
	/// <summary>
	/// The classID attribute is read into operationID. The property name differs from the XML name.
	/// </summary>
	public class ObjectClassificationAtom {
				
		private string _operationID;
		[XmlAttribute("classID")]
		public string operationID {
		    get {
		       return this._operationID;
		    }
		    
		    set {
		       this._operationID = value;
		    }
		}
		
		/// <summary>
		/// Written as an arguements wrapper element holding one ObjectVariable element per entry.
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
		/// This default is written on every serialization. A loaded document's own value replaces
		/// it.
		/// </summary>
		[XmlAttribute(AttributeName="schemaLocation", Namespace="http://www.w3.org/2001/XMLSchema-instance")]
		public string schemaLocation = "http://www.rewerse.net/I1/2006/R2ML http://oxygen.informatik.tu-cottbus.de/R2ML/0.4/R2ML.xsd";

	}
	#endregion
}
