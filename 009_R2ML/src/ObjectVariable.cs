/*
 * Maps a variable element whose name and classID are both attributes in the R2ML namespace, with
 * no child content.
 */
using System.Xml.Serialization;

namespace R2ML
{
	#region ObjectVariable
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
	public class ObjectVariable {
		
		[XmlAttribute("name", Namespace="http://www.rewerse.net/I1/2006/R2ML")]
		public string name;
		
		[XmlAttribute("classID", Namespace="http://www.rewerse.net/I1/2006/R2ML")]
		public string classID;

	}
	#endregion

}
