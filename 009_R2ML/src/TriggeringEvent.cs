/*
 * Maps a triggering event as one message event expression with qualified eventType and sender
 * attributes and a wrapped list of object variables. RuleFactory writes the sender XPath and the
 * joined event types into this expression.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

namespace R2ML
{
	#region TriggeringEvent
	public class TriggeringEvent {
		
		[XmlIgnore]
		private MessageEventExpression _messageEventExpression;

		[XmlElement("MessageEventExpression")]
		public MessageEventExpression messageEventExpression {
			get {
				return this._messageEventExpression;
			}
			set {
				this._messageEventExpression = value;
			}
		}

		#region MessageEventExpression
		[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
		[XmlRootAttribute("MessageEventExpression", Namespace="http://www.rewerse.net/I1/2006/R2ML")]
		public class MessageEventExpression {
			
			/// <summary>
			/// Holds event types joined with ';', as built by RuleFactory; for example, the list
			/// {Open, Close} becomes "Open;Close".
			/// </summary>
			[XmlAttribute("eventType", Namespace="http://www.rewerse.net/I1/2006/R2ML", Form=XmlSchemaForm.Qualified)]
			public string eventType;
			
			[XmlAttribute("sender", Namespace="http://www.rewerse.net/I1/2006/R2ML", Form=XmlSchemaForm.Qualified)]
			public string sender;
			
			/// <summary>
			/// XmlArray names the wrapper arguements, with an ObjectVariable child per entry.
			/// </summary>
			[XmlArray("arguements")]
			[XmlArrayItem("ObjectVariable")]
			public ObjectVariable[] arguements;

		}
		#endregion

	}
	#endregion
}
