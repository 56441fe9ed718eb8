/*
 * Holds the one classification atom of a rule's postcondition; RuleFactory sets its argument names
 * and classID by splitting a ';'-separated string.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

namespace R2ML
{
	#region PostCondition
	public class PostCondition {
		
		private ObjectClassificationAtom _objectClassificationAtom;

		[XmlElement("ObjectClassificationAtom")]
		public ObjectClassificationAtom objectClassificationAtom {
			get {
				return this._objectClassificationAtom;
			}
			set {
				this._objectClassificationAtom = value;
			}
		}

	}
	#endregion
}
