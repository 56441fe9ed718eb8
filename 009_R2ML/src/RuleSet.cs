/*
 * Defines the base rule set and rule types that the specific set and rule classes derive from,
 * together with several pairs of integrity and production rule classes. RuleSet keeps its
 * variables in one object array. A parallel enum array records which of three element names each
 * entry uses, and three attributes identify the set and its vocabulary. Each PascalCase property
 * and get/set method reads and writes the same public field. Those accessors are marked XmlIgnore,
 * so the XML comes only from the fields.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
namespace R2ML
{
	#region RuleSet
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	[System.Xml.Serialization.XmlRootAttribute("RuleSet", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	public class RuleSet {
		
		/// <summary>
		/// All three element names land in this one untyped array, in document order;
		/// itemsElementName says which name each entry has.
		/// </summary>
		[XmlElement("GenericVariable")]
		[XmlElement("ObjectVariable")]
		[XmlElement("DataVariable")]
		[XmlChoiceIdentifier("itemsElementName")]
		public object[] items;

		/// <summary>
		/// Must have one entry per items entry, in the same order. For example, items {a, b} with
		/// itemsElementName {ObjectVariable, DataVariable} writes an ObjectVariable element and
		/// then a DataVariable element. XmlIgnore keeps this array out of the XML itself;
		/// deserializing fills it.
		/// </summary>
		[XmlIgnore]
		public ItemsChoiceType[] itemsElementName;
		
		/// <summary>
		/// No name or namespace is given, so this attribute is written as ruleSetID, unqualified.
		/// </summary>
		[XmlAttribute]
		public string ruleSetID;
		
		[XmlAttribute]
		public string externalVocabularyID;
		
		[XmlAttribute]
		public string externalVocabularyLanguage;

		#region auto-generated
		/// <summary>
		/// An alias for the items field; setting it does not change itemsElementName, so the two
		/// arrays must still be kept the same length.
		/// </summary>
		[XmlIgnore]
		public object[] Items {
			get {
				return items;
			}
			set {
				items = value;
			}
		}
		
		[XmlIgnore]
		public string RuleSetID {
			get {
				return ruleSetID;
			}
			set {
				ruleSetID = value;
			}
		}
		
		[XmlIgnore]
		public string ExternalVocabularyID {
			get {
				return externalVocabularyID;
			}
			set {
				externalVocabularyID = value;
			}
		}
		
		[XmlIgnore]
		public string ExternalVocabularyLanguage {
			get {
				return externalVocabularyLanguage;
			}
			set {
				externalVocabularyLanguage = value;
			}
		}
		
		public object[] getItems() {
			return this.items;
		}
		public void setItems(object[] param) {
			this.items = param;
		}
		public string getRuleSetID() {
			return this.ruleSetID;
		}
		public void setRuleSetID(string param) {
			this.ruleSetID = param;
		}
		public string getExternalVocabularyID() {
			return this.externalVocabularyID;
		}
		public void setExternalVocabularyID(string param) {
			this.externalVocabularyID = param;
		}
		public string getExternalVocabularyLanguage() {
			return this.externalVocabularyLanguage;
		}
		public void setExternalVocabularyLanguage(string param) {
			this.externalVocabularyLanguage = param;
		}
		#endregion
	}
	#endregion
	
	/// <summary>
	/// The member names must match the element names on items exactly; the serializer pairs each
	/// entry with its element by this name. IncludeInSchema false keeps the enum out of any
	/// exported schema.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML", IncludeInSchema=false)]
	public enum ItemsChoiceType {
		GenericVariable,
		ObjectVariable,
		DataVariable,
	}
	
	#region Rule
	/// <summary>
	/// The common base for every rule class in this set of types; it carries only the ruleID
	/// attribute.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("Rule", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	public class Rule {
		
		[XmlAttribute]
		public string ruleID;

		#region auto-generated
		[XmlIgnore]
		public string RuleID {
			get {
				return ruleID;
			}
			set {
				ruleID = value;
			}
		}
		
		public string getRuleID() {
			return this.ruleID;
		}
		public void setRuleID(string param) {
			this.ruleID = param;
		}
		#endregion
	}
	#endregion
	
	#region IntegrityRule
	/// <summary>
	/// Adds no members to Rule, so an integrity rule has only ruleID; deontic and alethic rules
	/// derive from the IntegrityRule subclass.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	[System.Xml.Serialization.XmlRootAttribute("IntegrityRule", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	public class IntegrityRuleType : Rule {
	}
	#endregion
	
	#region IntegrityRule anonymous
	/// <summary>
	/// Mapped to the same root name as its base class, and the type that IntegrityRuleSet lists.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	[System.Xml.Serialization.XmlRootAttribute("IntegrityRule", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	public class IntegrityRule : IntegrityRuleType {
	}
	#endregion
	
	#region ProductionRuleSet
	/// <summary>
	/// Adds a flat ProductionRule list to the inherited RuleSet variables and attributes.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	[System.Xml.Serialization.XmlRootAttribute("ProductionRuleSet", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	public class ProductionRuleSetType : RuleSet {
		
		/// <summary>
		/// Each ProductionRule child becomes one array entry, with no wrapper element.
		/// </summary>
		[XmlElement("ProductionRule", typeof(ProductionRule))]
		public ProductionRule[] productionRule;

		#region auto-generated
		[XmlIgnore]
		public ProductionRule[] ProductionRule {
			get {
				return productionRule;
			}
			set {
				productionRule = value;
			}
		}
		
		public ProductionRule[] getProductionRule() {
			return this.productionRule;
		}
		public void setProductionRule(ProductionRule[] param) {
			this.productionRule = param;
		}
		#endregion
	}
	#endregion
	
	#region ProductionRuleSet anonymous
	/// <summary>
	/// Adds nothing to its base, so it reads and writes the same XML.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	[System.Xml.Serialization.XmlRootAttribute("ProductionRuleSet", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	public class ProductionRuleSet : ProductionRuleSetType {
	}
	#endregion
	
	#region AlethicIntegrityRule
	/// <summary>
	/// Like the deontic rule, this derives from IntegrityRule and adds no members.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	[System.Xml.Serialization.XmlRootAttribute("AlethicIntegrityRule", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	public class AlethicIntegrityRuleType : IntegrityRule {
	}
	#endregion
	
	#region AlethicIntegrityRule anonymous
	/// <summary>
	/// An empty subclass sharing the root name of its base class.
	/// </summary>
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	[System.Xml.Serialization.XmlRootAttribute("AlethicIntegrityRule", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
	public class AlethicIntegrityRule : AlethicIntegrityRuleType {
	}
	#endregion
}
