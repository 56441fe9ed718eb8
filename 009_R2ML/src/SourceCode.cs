/*
 * Maps a source code element that holds a method element and a body element and carries a Language
 * attribute. Field initializers give placeholder values, so a newly created method or body
 * serializes with them until set. In each nested class the text property becomes the element's
 * text content.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace R2ML
{
	#region SourceCode
	public class SourceCode {
		
		private Method _method;
		
		private Body _body;
		
		/// <summary>
		/// Defaults to C#, so the Language attribute is written even when it is never set.
		/// </summary>
		private string _language = "C#";

		[XmlAttribute("Language")]
		public string Language {
			get {
				return this._language;
			}
			set {
				this._language = value;
			}
		}
		[XmlElement("Method")]
		public Method MethodInstance {
			get {
				return this._method;
			}
			set {
				this._method = value;
			}
		}
		[XmlElement("Body")]
		public Body BodyInstance {
			get {
				return this._body;
			}
			set {
				this._body = value;
			}
		}

		#region Method
		public class Method {
			
			/// <summary>
			/// XmlText makes the name the element's text content, with Type written beside it as an
			/// attribute.
			/// </summary>
			[XmlText(Type=typeof(string))]
			public string Name {
				get {
					return this._name;
				}
				set {
					this._name = value;
				}
			}
			
			private string _type = "public";
			
			private string _name = "methodName";
			[XmlAttribute("Type")]
			public string Type {
				get {
					return this._type;
				}
				set {
					this._type = value;
				}
			}

		}
		#endregion
		
		#region Body
		public class Body {
			
			/// <summary>
			/// This placeholder is the body text until Code is set.
			/// </summary>
			private string _code = "//Code goes here";
			
			[XmlText(Type=typeof(string))]
			public string Code {
				get {
					return this._code;
				}
				set {
					this._code = value;
				}
			}

		}
		#endregion

	}
	#endregion
}
