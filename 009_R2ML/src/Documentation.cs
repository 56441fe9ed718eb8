using System.Xml.Serialization;
using System.Xml.Schema;

namespace R2ML
{
	#region Documentation
	/// <summary>
	/// Holds the rule's source code; its method name names the action method that the code
	/// generator writes for the rule.
	/// </summary>
	public class Documentation {
		
		private SourceCode _sourceCode;

		[XmlElement("SourceCode")]
		public SourceCode SourceCode {
			get {
				return this._sourceCode;
			}
			set {
				this._sourceCode = value;
			}
		}

	}
	#endregion
}
