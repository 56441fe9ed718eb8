/*
 * Maps a conditions element holding up to three optional child atoms, each read and written by
 * XmlSerializer through a plain property over a private field. The nested DatatypePredicateAtom
 * carries its predicate ID as an attribute and declares a dataArguments type whose function terms
 * list their context arguments as arrays. AttributionAtom has no members, so any instance
 * serializes as an empty element.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

namespace R2ML
{
	#region Conditions
	public class Conditions {
		
		private DatatypePredicateAtom _datatypePredicateAtomField;
		
		private ObjectClassificationAtom _objectClassificationField;
		
		private AttributionAtom _attributionAtomField;

		[XmlElement("ObjectClassificationAtom")]
		public ObjectClassificationAtom objectClassificationAtom {
			get {
				return this._objectClassificationField;
			}
			set {
				this._objectClassificationField = value;
			}
		}
		[XmlElement("DatatypePredicateAtom")]
		public DatatypePredicateAtom datatypePredicateAtom {
			get {
				return this._datatypePredicateAtomField;
			}
			set {
				this._datatypePredicateAtomField = value;
			}
		}
		[XmlElement("AttributionAtom")]
		public AttributionAtom attributionAtom {
			get {
				return this._attributionAtomField;
			}
			set {
				this._attributionAtomField = value;
			}
		}

		#region DatatypePredicateAtom
		public class DatatypePredicateAtom {
			
			[XmlAttribute("datatypePredicateID")]
			public string _datatypePredicateID;

			#region dataArguments
			public class dataArguments {
				
				/// <summary>
				/// With XmlArrayItem and no XmlArray, the array gets a wrapper element named after
				/// the field, holding one AttributeFunctionTerm child per entry.
				/// </summary>
				[XmlArrayItem("AttributeFunctionTerm")]
				public AttributeFunctionTerm[] attributeFunctionTerm;
				
				public TypedLiteral typedLiteral;

				#region AttributeFunctionTerm
				public class AttributeFunctionTerm {
					
					[XmlArrayItem("contextArgument")]
					public contextArguement[] contextArguments;

				}
				#endregion
				
			}
			#endregion

		}
		#endregion
		
		#region AttributionAtom
		public class AttributionAtom {
		}
		#endregion

	}
	#endregion

}
