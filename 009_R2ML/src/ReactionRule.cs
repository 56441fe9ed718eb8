/*
 * Maps one reaction rule: documentation, triggering event, condition, produced action,
 * postcondition and a ruleID attribute, each a property over a private field. Nothing is
 * initialized, so every member stays null until set. RuleFactory.addReactionRule creates a rule
 * with only ruleID set, and its other methods then fill members by the rule's 1-based position.
 */
using System.Xml.Serialization;

namespace R2ML
{
    public class ReactionRule
    {

        private Documentation documentationField;

        private TriggeringEvent triggeringEventField;

        /// <summary>
        /// A plain string, not a structured element; RuleFactory stores the condition XPath here
        /// unchanged.
        /// </summary>
        private string conditionsField;

        private ProducedAction producedActionField;

        private PostCondition postconditionField;

        private string ruleIDField;

        [System.Xml.Serialization.XmlElementAttribute("Documentation")]
        public Documentation Documentation
        {
            get
            {
                return this.documentationField;
            }
            set
            {
                this.documentationField = value;
            }
        }

        /// <summary>
        /// With IsNullable false, a null event is left out of the XML rather than written as a nil
        /// element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("triggeringEvent", IsNullable = false)]
        public TriggeringEvent triggeringEvent
        {
            get
            {
                return this.triggeringEventField;
            }
            set
            {
                this.triggeringEventField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("conditions")]
        public string conditions
        {
            get
            {
                return this.conditionsField;
            }
            set
            {
                this.conditionsField = value;
            }
        }
 
        [System.Xml.Serialization.XmlElementAttribute("producedAction", IsNullable = false)]
        public ProducedAction producedAction
        {
            get
            {
                return this.producedActionField;
            }
            set
            {
                this.producedActionField = value;
            }
        }
        
        /// <summary>
        /// With IsNullable true, a null postcondition is still written, as an empty element marked
        /// xsi:nil="true", and reads back as null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("postcondition", IsNullable = true)]
        public PostCondition postcondition
        {
            get
            {
                return this.postconditionField;
            }
            set
            {
                this.postconditionField = value;
            }
        }

        /// <summary>
        /// ruleID is requested in qualified form; RuleFactory passes an empty string when no ID is
        /// given.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string ruleID
        {
            get
            {
                return this.ruleIDField;
            }
            set
            {
                this.ruleIDField = value;
            }
        }


    }
}
