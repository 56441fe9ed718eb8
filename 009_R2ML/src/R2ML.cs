/*
 * Maps part of the R2ML rule markup onto classes that XmlSerializer can read and write. A produced
 * action can hold an invoke expression, an assign expression or both. Each expression has typed
 * literal arguments, object variable context arguments and an identifier written as an attribute
 * qualified by the R2ML namespace. The derivation rule set gives its base type a document root,
 * and the enum lists three vocabulary languages.
 */
namespace R2ML {
    using System.Xml.Serialization;
    using System.Xml;
    
    
    /// <summary>
    /// Either child property may stay null, and XmlSerializer then writes no element for it, so one
    /// action can describe an invocation, an assignment or both.
    /// </summary>
    public class ProducedAction {
        
        private InvokeActionExpression _invokeActionExpression;
        
        private AssignActionExpression _assignActionExpression;
        
        [System.Xml.Serialization.XmlElementAttribute("InvokeActionExpression")]
        public InvokeActionExpression invokeActionExpression {
            get {
                return this._invokeActionExpression;
            }
            set {
                this._invokeActionExpression = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("AssignActionExpression")]
        public AssignActionExpression assignActionExpression {
            get {
                return this._assignActionExpression;
            }
            set {
                this._assignActionExpression = value;
            }
        }
        
        [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
        [System.Xml.Serialization.XmlRootAttribute("AssignActionExpression", Namespace="http://www.rewerse.net/I1/2006/R2ML")]
        public class AssignActionExpression {
            
            /// <summary>
            /// The arguments element wraps one TypedLiteral child per array entry, so an array of
            /// two literals becomes two TypedLiteral elements inside arguments.
            /// </summary>
            [System.Xml.Serialization.XmlArrayAttribute("arguments")]
            [System.Xml.Serialization.XmlArrayItemAttribute("TypedLiteral")]
            public TypedLiteral[] arguements;
            
            /// <summary>
            /// Item names are case sensitive when read back, so context variables must appear as
            /// objectVariable, in lower camel case unlike TypedLiteral.
            /// </summary>
            [System.Xml.Serialization.XmlArrayAttribute("contextArgument")]
            [System.Xml.Serialization.XmlArrayItemAttribute("objectVariable")]
            public ObjectVariable[] contextArguement;
            
            /// <summary>
            /// Qualified form means the attribute must carry the R2ML namespace; a propertyID
            /// attribute with no namespace is not bound to this field.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("propertyID", Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.rewerse.net/I1/2006/R2ML")]
            public string propertyID;
        }
        
        [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
        [System.Xml.Serialization.XmlRootAttribute("InvokeActionExpression", Namespace="http://www.rewerse.net/I1/2006/R2ML")]
        public class InvokeActionExpression {
            
            [System.Xml.Serialization.XmlArrayAttribute("arguments")]
            [System.Xml.Serialization.XmlArrayItemAttribute("TypedLiteral")]
            public TypedLiteral[] arguements;
            
            [System.Xml.Serialization.XmlArrayAttribute("contextArgument")]
            [System.Xml.Serialization.XmlArrayItemAttribute("objectVariable")]
            public ObjectVariable[] contextArguement;
            
            /// <summary>
            /// Bound the same way as propertyID, with the same namespace rule.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute("operationID", Form=System.Xml.Schema.XmlSchemaForm.Qualified, Namespace="http://www.rewerse.net/I1/2006/R2ML")]
            public string operationID;
        }
    }
    
    /// <summary>
    /// All content comes from DerivationRuleSetType; this class only names the root element and its
    /// namespace.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.rewerse.net/I1/2006/R2ML")]
    [System.Xml.Serialization.XmlRootAttribute("DerivationRuleSet", Namespace="http://www.rewerse.net/I1/2006/R2ML", IsNullable=false)]
    public class DerivationRuleSet : DerivationRuleSetType {
    }
    
    /// <summary>
    /// With no XmlEnum attributes, XmlSerializer writes and reads these names as they stand, so oWL
    /// appears in XML as the text oWL.
    /// </summary>
    public enum ExternalVocabularyLanguage {
        
        rDFS,
        
        oWL,
        
        uML,
    }
}
