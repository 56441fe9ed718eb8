/*
 * Wraps object variables in an arguements element, one ObjectVariable child each.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

namespace R2ML
{
	#region contextArguement
	public class contextArguement {
		[XmlArrayItem("ObjectVariable")]
		public ObjectVariable[] arguements;

	}
	#endregion
}
