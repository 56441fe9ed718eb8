using System;
using System.Collections.Generic;



namespace R2ML
{
    /// <summary>
    /// A single process-wide instance that builds a RuleBase of reaction rules. Rules are addressed
    /// by a 1-based number, which is the value addReactionRule returns.
    /// </summary>
    public sealed class RuleFactory
    {
        #region Singleton stuff
        static readonly RuleFactory instance = new RuleFactory();

        /// <summary>
        /// An explicit static constructor keeps the type from being marked beforefieldinit, so the
        /// instance is created at first use of the type.
        /// </summary>
        static RuleFactory()
        {
        }

        RuleFactory()
        {
            // Starts with an empty reaction rule set, so rules can be added straight away without
            // loading anything.
            _rulebase = new RuleBase();
            _rulebase.ruleSet = new ReactionRuleSet();
        }

        public static RuleFactory Instance
        {
            get
            {
                return instance;
            }
        }

        #endregion

        /// <summary>
        /// Set only by LoadRules. Adding rules by hand leaves Initialized returning false.
        /// </summary>
        private bool _started = false;
        private RuleBase _rulebase;
        public RuleBase ruleBase
        {
            get
            {
                return _rulebase;
            }
            // Replacing the rule base makes every rule number handed out earlier refer to the new
            // list.
            set
            {
                _rulebase = value;
            }
        }

        public int addReactionRule()
        {
            // Adds a rule with an empty rule ID.
            return addReactionRule("");
        }
        /// <summary>
        /// Adds a reaction rule entry in the R2ML RuleBase
        /// </summary>
        /// <param name="ruleID">rule ID as part of the Action which the rule produces. For example, if a rule is to produced the following action: "Log:Login()"</param>
        /// <returns>the number position in the RuleBase ReactionSet list</returns>
        public int addReactionRule(string ruleID)
        {
            ReactionRule rr = new ReactionRule();
            rr.ruleID = ruleID;
            _rulebase.ruleSet.reactionRuleList.Add(rr);
            // Count after adding is the new rule's 1-based number, so the first rule returns 1.
            return _rulebase.ruleSet.reactionRuleList.Count;
        }
        
        public void addReactionRuleDocumentation(int ruleNumber)
        {
            throw new Exception("Method not implemented yet");
        }

        private ReactionRule getReactionRulebyIndex(int index)
        {
            // Converts the 1-based rule number to a list index. A number of 0 or above Count
            // throws ArgumentOutOfRangeException.
            return _rulebase.ruleSet.reactionRuleList[index - 1];
        }

        /// <summary>
        /// Adds the Triggering Event XPath expression component to the reaction rule
        /// </summary>
        /// <param name="ruleNumber">position of reaction rule in the R2ML RuleBase ReactionRuleSet</param>
        /// <param name="senderXpath">Query that identifies the sender of the rule</param>
        public void addReactionRuleTriggeringEvent(int ruleNumber, string senderXpath)
        {
            // Requires the rule's triggeringEvent and its messageEventExpression to be set
            // already. This method does not create them.
            getReactionRulebyIndex(ruleNumber).triggeringEvent.messageEventExpression.sender = senderXpath;
        }

        /// <summary>
        /// Sets the event types of the Triggering Event of the reaction rule, joined with ';'
        /// </summary>
        /// <param name="ruleNumber">position of reaction rule in the R2ML RuleBase ReactionRuleSet</param>
        /// <param name="eventType">eventType defines when the rule is to be fired, eventType is based in the different events that R2MLManager instruments</param>
        /// <remarks>
        /// EventType is subscribed to when the rule is to be fired. Different ways of encoding this event will be made later.
        /// </remarks>
        public void addReactionRuleTriggeringEvent(int ruleNumber, System.Collections.Generic.List<string> eventType)
        {
            // Example: ["Login", "Logout"] gives "Login;Logout". A single item gets no separator,
            // an empty list gives an empty string, and a null list throws.
            string eventStr = "";
            int count = 0;
            foreach (string s in eventType)
            {
                count++;
                eventStr += s;
                if (count < eventType.Count) eventStr += ";";
            }
            // Overwrites any earlier event types. It has the same triggeringEvent precondition as
            // the sender overload.
            getReactionRulebyIndex(ruleNumber).triggeringEvent.messageEventExpression.eventType = eventStr;
        }

        /// <summary>
        /// Adds the Triggering Event XPath expression component to the reaction rule
        /// </summary>
        /// <param name="ruleNumber">position of reaction rule in the R2ML RuleBase ReactionRuleSet</param>
        /// <param name="senderXpath">Query that identifies the sender of the rule</param>
        /// <param name="eventType">eventType defines when the rule is to be fired, eventType is based in the different events that R2MLManager instruments</param>
        /// <remarks>
        /// EventType is subscribed to when the rule is to be fired. Different ways of encoding this event will be made later.
        /// </remarks>
        public void addReactionRuleTriggeringEvent(int ruleNumber, string senderXpath, 
            System.Collections.Generic.List<string> eventType){
            // Sets the sender first, then the event types. Each call overwrites only its own
            // attribute.
            addReactionRuleTriggeringEvent(ruleNumber, senderXpath);
            addReactionRuleTriggeringEvent(ruleNumber, eventType);
        }

        /// <summary>
        /// Adds an XPath expression that serves as the condition for the reactionRule to be fired
        /// </summary>
        /// <param name="ruleNumber">position of reaction rule in the R2ML RuleBase ReactionRuleSet</param>
        /// <param name="conditionXpath">Query which is used to check conditions that need to be asserted before the rule is fired</param>
        public void addReactionRuleConditions(int ruleNumber, string conditionXpath)
        {
            ReactionRule rr = getReactionRulebyIndex(ruleNumber); 
            // Replaces any earlier condition. A null value leaves the element out of the XML.
            rr.conditions = conditionXpath; 
        }

        /// <summary>
        /// Adds an XPath expression that serves as an actionQuery
        /// </summary>
        /// <param name="ruleNumber">position of reaction rule in the R2ML RuleBase ReactionRuleSet</param>
        /// <param name="actionQuery">XPath expression that serves as an actionQuery</param>
        public void addReactionRuleProducedAction(int ruleNumber, string actionQuery)
        {
            if (actionQuery == null) throw new Exception("actionQuery parameter was null");
            // Requires the rule's producedAction to be non-null.
            ReactionRule rr = getReactionRulebyIndex(ruleNumber);
            // Assign takes precedence over invoke, and only the first context argument receives
            // the query. An existing expression must already hold at least one contextArguement
            // slot.
            if (rr.producedAction.assignActionExpression != null)
            {
                rr.producedAction.assignActionExpression.contextArguement[0] = new ObjectVariable();
                rr.producedAction.assignActionExpression.contextArguement[0].name = actionQuery;
            }
            else if (rr.producedAction.invokeActionExpression != null)
            {
                rr.producedAction.invokeActionExpression.contextArguement[0] = new ObjectVariable();
                rr.producedAction.invokeActionExpression.contextArguement[0].name = actionQuery;
            }
            else
            {
                // With no expression yet, a property-assign expression is created by default, with
                // one empty argument, so that the ActionType overload can later turn it into an invoke.
                rr.producedAction.assignActionExpression = new ProducedAction.AssignActionExpression();
                rr.producedAction.assignActionExpression.arguements = new TypedLiteral[1];
                rr.producedAction.assignActionExpression.arguements[0] = new TypedLiteral();
                rr.producedAction.assignActionExpression.contextArguement = new ObjectVariable[1];
                rr.producedAction.assignActionExpression.contextArguement[0] = new ObjectVariable();
                rr.producedAction.assignActionExpression.contextArguement[0].name = actionQuery;
            }
        }

        /// <summary>
        /// Adds the action to be performed in the reactionRule once the rule is fired
        /// </summary>
        /// <param name="ruleNumber">position of reaction rule in the R2ML RuleBase ReactionRuleSet</param>
        /// <param name="actionType">Type of action to be performed by the rule</param>
        /// <param name="actionCall">literal to execute as an Action which is produced by the rule, This searcha user defined method or property of the objects found with the actionQuery</param>
        public void addReactionRuleProducedAction(int ruleNumber, ActionType actionType, string actionCall)
        {
            ReactionRule rr = getReactionRulebyIndex(ruleNumber);
            // Switching kind copies the first argument's value and datatype and the first context
            // name, then drops the old expression. Afterwards at most one of assign and invoke is
            // set. A value other than method or property changes nothing.
            if (actionType == ActionType.method)
            {
                if (rr.producedAction.assignActionExpression != null)
                {
                    rr.producedAction.invokeActionExpression = new ProducedAction.InvokeActionExpression();
                    rr.producedAction.invokeActionExpression.arguements = new TypedLiteral[1];
                    rr.producedAction.invokeActionExpression.arguements[0] = new TypedLiteral();
                    rr.producedAction.invokeActionExpression.contextArguement = new ObjectVariable[1];
                    rr.producedAction.invokeActionExpression.contextArguement[0] = new ObjectVariable();

                    // The assign expression must already hold at least one argument and one
                    // context argument, or indexing [0] throws.
                    rr.producedAction.invokeActionExpression.arguements[0].lexicalValue = rr.producedAction.assignActionExpression.arguements[0].lexicalValue;
                    rr.producedAction.invokeActionExpression.arguements[0].datatypeID = rr.producedAction.assignActionExpression.arguements[0].datatypeID;
                    rr.producedAction.invokeActionExpression.contextArguement[0].name = rr.producedAction.assignActionExpression.contextArguement[0].name;
                    rr.producedAction.invokeActionExpression.operationID = actionCall;

                    rr.producedAction.assignActionExpression = null;
                }
                else
                {
                    // Keeps the existing invoke expression and replaces only the method name, so
                    // that expression must already exist.
                    rr.producedAction.invokeActionExpression.operationID = actionCall;
                }
            }
            else if (actionType == ActionType.property)
            {
                if (rr.producedAction.invokeActionExpression != null)
                {
                    rr.producedAction.assignActionExpression = new ProducedAction.AssignActionExpression();
                    rr.producedAction.assignActionExpression.arguements = new TypedLiteral[1];
                    rr.producedAction.assignActionExpression.arguements[0] = new TypedLiteral();
                    rr.producedAction.assignActionExpression.contextArguement = new ObjectVariable[1];
                    rr.producedAction.assignActionExpression.contextArguement[0] = new ObjectVariable();

                    // The invoke expression must already hold at least one argument and one
                    // context argument, or indexing [0] throws.
                    rr.producedAction.assignActionExpression.arguements[0].lexicalValue = rr.producedAction.invokeActionExpression.arguements[0].lexicalValue;
                    rr.producedAction.assignActionExpression.arguements[0].datatypeID = rr.producedAction.invokeActionExpression.arguements[0].datatypeID;
                    rr.producedAction.assignActionExpression.contextArguement[0].name = rr.producedAction.invokeActionExpression.contextArguement[0].name;
                    rr.producedAction.assignActionExpression.propertyID = actionCall;

                    rr.producedAction.invokeActionExpression = null;
                }
                else
                {
                    // Keeps the existing assign expression and replaces only the property name, so
                    // that expression must already exist.
                    rr.producedAction.assignActionExpression.propertyID = actionCall;
                }
            }
        }

        /// <summary>
        /// Adds the action to be performed in the reactionRule, type and parameter are to be lists corresponding to number of parameters of method/property
        /// </summary>
        /// <param name="ruleNumber">position of reaction rule in the R2ML RuleBase ReactionRuleSet</param>
        /// <param name="types">datatype IDs of the parameters of the method/property</param>
        /// <param name="parameter">literal values of the parameters of the method/property</param>
        public void addReactionRuleProducedAction(int ruleNumber, List<string> types, List<string> parameter)
        {
            ReactionRule rr = getReactionRulebyIndex(ruleNumber);

            // Builds one literal per parameter, pairing types[i] with parameter[i]. types needs at
            // least parameter.Count entries, and extra types are ignored. An existing expression's
            // literals are replaced by exactly parameter.Count new ones.
            if (rr.producedAction.assignActionExpression != null)
                rr.producedAction.assignActionExpression.arguements = new TypedLiteral[parameter.Count];
            else if (rr.producedAction.invokeActionExpression != null)
                rr.producedAction.invokeActionExpression.arguements = new TypedLiteral[parameter.Count];
            for (int i = 0; i < parameter.Count; i++)
            {
                if (rr.producedAction.assignActionExpression != null)
                {
                    rr.producedAction.assignActionExpression.arguements[i] = new TypedLiteral();
                    rr.producedAction.assignActionExpression.arguements[i].lexicalValue = parameter[i];
                    rr.producedAction.assignActionExpression.arguements[i].datatypeID = types[i];
                }
                else if (rr.producedAction.invokeActionExpression != null)
                {
                    rr.producedAction.invokeActionExpression.arguements[i] = new TypedLiteral();
                    rr.producedAction.invokeActionExpression.arguements[i].lexicalValue = parameter[i];
                    rr.producedAction.invokeActionExpression.arguements[i].datatypeID = types[i];
                }
                else
                {
                    // Only reached on the first pass. The array is sized to parameter.Count here,
                    // and later passes take the assign branch above.
                    rr.producedAction.assignActionExpression = new ProducedAction.AssignActionExpression();
                    rr.producedAction.assignActionExpression.arguements = new TypedLiteral[parameter.Count];
                    rr.producedAction.assignActionExpression.arguements[i] = new TypedLiteral();
                    rr.producedAction.assignActionExpression.arguements[i].lexicalValue = parameter[i];
                    rr.producedAction.assignActionExpression.arguements[i].datatypeID = types[i];
                }
            }

        }

        /// <summary>
        /// Adds and XPath expression that serves as an postconditions expression
        /// </summary>
        /// <param name="ruleNumber">position of reaction rule in the R2ML RuleBase ReactionRuleSet</param>
        /// <param name="xpath">XPath expression that serves as an postconditions expression</param>
        public void addReactionRulePostCondition(int ruleNumber, string xpath)
        {
            ReactionRule rr = getReactionRulebyIndex(ruleNumber);
            // The last ';' segment is the class ID and the others are argument names. Example:
            // "a;b;Person" gives arguments a and b with class ID Person, while "Person" alone sets
            // only the class ID.
            string[] classIDarray = xpath.Split(';');
            for (int i = 0; i < classIDarray.Length - 1; i++)
            {
                // Requires the postcondition, its atom, and an arguements array with at least as
                // many slots as there are names.
                rr.postcondition.objectClassificationAtom.arguements[i] = new ObjectVariable();
                rr.postcondition.objectClassificationAtom.arguements[i].name = classIDarray[i];
            }
            rr.postcondition.objectClassificationAtom.classID = classIDarray[classIDarray.Length - 1];
        }

        /// <summary>
        /// True only after LoadRules has completed.
        /// </summary>
        public bool Initialized()
        {
            return _started;
        }

        /// <summary>
        /// Loads a string of serialized R2ML rules.
        /// </summary>
        /// <param name="document">string of serialized R2ML rules.</param>
        public void LoadRules(string document)
        {
			// Read as text, so every character reaches the parser as it is.
			System.IO.TextReader reader = new System.IO.StringReader(document);
			System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(R2ML.RuleBase));
			// Replaces the whole rule base, so rule numbers issued earlier now point into the
			// loaded list.
			this._rulebase = (RuleBase)ser.Deserialize(reader);
           // Set only after a successful load. A parse failure throws before this line, leaving
           // the old rule base and flag unchanged.
           _started = true;
        }

        /// <summary>
        /// Serializes the R2MLManager rule base
        /// </summary>
        /// <returns>
        /// Serialized string of the R2MLManager rule base
        /// </returns>
		public string SerializeRules()
		{
			System.IO.Stream stream = new System.IO.MemoryStream();
			System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(RuleBase));
			System.Xml.Serialization.XmlSerializerNamespaces namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
			// Fixed prefixes for the R2ML, RDF, Dublin Core, R2MLV and schema-instance namespaces
			// in the written XML.
			namespaces.Add("r2ml", "http://www.rewerse.net/I1/2006/R2ML");
			namespaces.Add("rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
			namespaces.Add("dc", "http://purl.org/dc/elements/1.1/");
			namespaces.Add("r2mlv", "http://www.rewerse.net/I1/2006/R2ML/R2MLV");
			namespaces.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
			// Serializes the singleton's rule base, which is this instance's own.
			ser.Serialize(stream, RuleFactory.Instance.ruleBase, namespaces);

			// Rewind before reading. Otherwise ReadToEnd starts at the end and returns an empty
			// string.
			stream.Position = 0;
			// Disposing the reader also closes the memory stream.
			using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}
        

        /// <summary>
        /// method maps to an invoke expression and property to an assign expression.
        /// </summary>
        public enum ActionType { method, property }
    }
}
