/*
 * Tests the R2ML rule model through the process-wide RuleFactory.Instance. It covers loading text
 * into ruleBase, serializing it back, and the add methods that edit one rule by its one-based
 * number. TwoRules is the shared sample, also used by the code generator and UI tests. Its first
 * rule invokes a method and its second assigns a property. The tests replace
 * RuleFactory.Instance.ruleBase, so they rely on running one at a time. The last serializer test
 * uses a plain XmlSerializer on IntegrityRuleSet instead of the factory.
 */
using System.Collections.Generic;
using R2ML;
using Xunit;

namespace EventAbstractionAPI.Tests
{
    public class R2MLTests
    {
        /// <summary>
        /// Rule1 has a conditions XPath, an InvokeActionExpression with one string argument and a
        /// postcondition argument a. Rule2 has empty conditions, an AssignActionExpression with one
        /// bool argument and argument b.
        /// </summary>
        internal const string TwoRules =
@"<?xml version=""1.0""?>
<r2ml:RuleBase xmlns:r2ml=""http://www.rewerse.net/I1/2006/R2ML"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <r2ml:ReactionRuleSet>
    <r2ml:ReactionRule r2ml:ruleID=""rule1"">
      <r2ml:Documentation><r2ml:SourceCode Language=""C#""><r2ml:Method Type=""public"">method1</r2ml:Method></r2ml:SourceCode></r2ml:Documentation>
      <r2ml:triggeringEvent><r2ml:MessageEventExpression r2ml:eventType=""MouseDown"" r2ml:sender=""//Button[@Name='button1']"" /></r2ml:triggeringEvent>
      <r2ml:conditions>//Window</r2ml:conditions>
      <r2ml:producedAction>
        <r2ml:InvokeActionExpression r2ml:operationID=""Focus"">
          <r2ml:arguments><r2ml:TypedLiteral r2ml:datatypeID=""string"" r2ml:lexicalValue=""hi"" /></r2ml:arguments>
          <r2ml:contextArgument><r2ml:objectVariable name=""//RichTextBox"" /></r2ml:contextArgument>
        </r2ml:InvokeActionExpression>
      </r2ml:producedAction>
      <r2ml:postcondition><r2ml:ObjectClassificationAtom classID=""Printed""><r2ml:arguements><r2ml:ObjectVariable name=""a"" /></r2ml:arguements></r2ml:ObjectClassificationAtom></r2ml:postcondition>
    </r2ml:ReactionRule>
    <r2ml:ReactionRule r2ml:ruleID=""rule2"">
      <r2ml:Documentation><r2ml:SourceCode Language=""C#""><r2ml:Method Type=""public"">method2</r2ml:Method></r2ml:SourceCode></r2ml:Documentation>
      <r2ml:triggeringEvent><r2ml:MessageEventExpression r2ml:eventType=""Click"" r2ml:sender=""//MenuItem"" /></r2ml:triggeringEvent>
      <r2ml:conditions></r2ml:conditions>
      <r2ml:producedAction>
        <r2ml:AssignActionExpression r2ml:propertyID=""IsEnabled"">
          <r2ml:arguments><r2ml:TypedLiteral r2ml:datatypeID=""bool"" r2ml:lexicalValue=""false"" /></r2ml:arguments>
          <r2ml:contextArgument><r2ml:objectVariable name=""//*[@Tag='PrintItem']"" /></r2ml:contextArgument>
        </r2ml:AssignActionExpression>
      </r2ml:producedAction>
      <r2ml:postcondition><r2ml:ObjectClassificationAtom classID=""Disabled""><r2ml:arguements><r2ml:ObjectVariable name=""b"" /></r2ml:arguements></r2ml:ObjectClassificationAtom></r2ml:postcondition>
    </r2ml:ReactionRule>
  </r2ml:ReactionRuleSet>
</r2ml:RuleBase>";

        /// <summary>
        /// Checks each value the generator and table read from TwoRules, including that each rule
        /// has exactly one action expression and the other is null. It runs both on the first load
        /// and on the reload after serializing.
        /// </summary>
        static void AssertTwoRules(List<ReactionRule> rules)
        {
            Assert.Equal(2, rules.Count);
            ReactionRule first = rules[0], second = rules[1];
            Assert.Equal("rule1", first.ruleID);
            Assert.Equal("method1", first.Documentation.SourceCode.MethodInstance.Name);
            Assert.Equal("MouseDown", first.triggeringEvent.messageEventExpression.eventType);
            Assert.Equal("//Button[@Name='button1']", first.triggeringEvent.messageEventExpression.sender);
            Assert.Equal("//Window", first.conditions);
            Assert.Null(first.producedAction.assignActionExpression);
            Assert.Equal("Focus", first.producedAction.invokeActionExpression.operationID);
            Assert.Equal("hi", first.producedAction.invokeActionExpression.arguements[0].lexicalValue);
            Assert.Equal("string", first.producedAction.invokeActionExpression.arguements[0].datatypeID);
            Assert.Equal("//RichTextBox", first.producedAction.invokeActionExpression.contextArguement[0].name);
            Assert.Equal("Printed", first.postcondition.objectClassificationAtom.classID);
            Assert.Equal("a", first.postcondition.objectClassificationAtom.arguements[0].name);

            Assert.Equal("method2", second.Documentation.SourceCode.MethodInstance.Name);
            Assert.Equal("Click", second.triggeringEvent.messageEventExpression.eventType);
            Assert.Null(second.producedAction.invokeActionExpression);
            Assert.Equal("IsEnabled", second.producedAction.assignActionExpression.propertyID);
            Assert.Equal("bool", second.producedAction.assignActionExpression.arguements[0].datatypeID);
            Assert.Equal("//*[@Tag='PrintItem']", second.producedAction.assignActionExpression.contextArguement[0].name);
            Assert.Equal("Disabled", second.postcondition.objectClassificationAtom.classID);
        }

        [Fact]
        public void LoadedRulesReadBackAndSerializeToTextThatLoadsAgain()
        {
            RuleFactory.Instance.LoadRules(TwoRules);
            Assert.True(RuleFactory.Instance.Initialized());
            AssertTwoRules(RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList);

            string text = RuleFactory.Instance.SerializeRules();
            // Loading the serialized text into a fresh RuleBase shows the text carries every
            // checked value, not leftover objects from the first load.
            RuleFactory.Instance.ruleBase = new RuleBase();
            RuleFactory.Instance.LoadRules(text);
            AssertTwoRules(RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList);
        }

        /// <summary>
        /// Resets the shared rule base, adds two rules and returns the first. addReactionRule
        /// returns the new rule's one-based number, and a call without an ID leaves ruleID empty.
        /// Callers set up the parts they edit, then call the add methods with number 1.
        /// </summary>
        static ReactionRule NewEmptyRuleBaseWithOneRule()
        {
            RuleFactory.Instance.ruleBase = new RuleBase();
            RuleFactory.Instance.ruleBase.ruleSet = new ReactionRuleSet();
            Assert.Equal(1, RuleFactory.Instance.addReactionRule("rule1"));
            Assert.Equal(2, RuleFactory.Instance.addReactionRule());
            ReactionRule rule = RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[0];
            Assert.Equal("", RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[1].ruleID);
            return rule;
        }

        [Fact]
        public void TriggeringEventJoinsEventTypesWithSemicolons()
        {
            ReactionRule rule = NewEmptyRuleBaseWithOneRule();
            rule.triggeringEvent = new TriggeringEvent();
            rule.triggeringEvent.messageEventExpression = new TriggeringEvent.MessageEventExpression();

            // The types are joined in list order: Click, DoubleClick and KeyUp give
            // Click;DoubleClick;KeyUp.
            RuleFactory.Instance.addReactionRuleTriggeringEvent(1, "//Button", new List<string> { "Click", "DoubleClick", "KeyUp" });
            Assert.Equal("//Button", rule.triggeringEvent.messageEventExpression.sender);
            Assert.Equal("Click;DoubleClick;KeyUp", rule.triggeringEvent.messageEventExpression.eventType);

            // The overload without a sender replaces only eventType. An empty list gives an empty
            // string, and the sender from the first call stays.
            RuleFactory.Instance.addReactionRuleTriggeringEvent(1, new List<string> { "Click" });
            Assert.Equal("Click", rule.triggeringEvent.messageEventExpression.eventType);
            RuleFactory.Instance.addReactionRuleTriggeringEvent(1, new List<string>());
            Assert.Equal("", rule.triggeringEvent.messageEventExpression.eventType);
            Assert.Equal("//Button", rule.triggeringEvent.messageEventExpression.sender);
        }

        [Fact]
        public void ProducedActionSwitchesBetweenAssignAndInvokeKeepingItsParts()
        {
            ReactionRule rule = NewEmptyRuleBaseWithOneRule();
            rule.producedAction = new ProducedAction();

            // With no expression yet, the query makes an assign expression.
            RuleFactory.Instance.addReactionRuleProducedAction(1, "//Button");
            // Types and values are parallel lists, here one int with value 5.
            RuleFactory.Instance.addReactionRuleProducedAction(1, new List<string> { "int" }, new List<string> { "5" });
            // With an assign expression, property sets its propertyID.
            RuleFactory.Instance.addReactionRuleProducedAction(1, RuleFactory.ActionType.property, "Width");
            Assert.Equal("Width", rule.producedAction.assignActionExpression.propertyID);

            // Switching to method moves the query and arguments into a new invoke expression and
            // drops the assign one.
            RuleFactory.Instance.addReactionRuleProducedAction(1, RuleFactory.ActionType.method, "Focus");
            Assert.Null(rule.producedAction.assignActionExpression);
            ProducedAction.InvokeActionExpression invoke = rule.producedAction.invokeActionExpression;
            Assert.Equal("Focus", invoke.operationID);
            Assert.Equal("5", invoke.arguements[0].lexicalValue);
            Assert.Equal("int", invoke.arguements[0].datatypeID);
            Assert.Equal("//Button", invoke.contextArguement[0].name);

            // An invoke expression takes the next query and parameters in place.
            RuleFactory.Instance.addReactionRuleProducedAction(1, "//Menu");
            RuleFactory.Instance.addReactionRuleProducedAction(1, new List<string> { "string" }, new List<string> { "x" });
            Assert.Equal("//Menu", invoke.contextArguement[0].name);
            Assert.Equal("x", invoke.arguements[0].lexicalValue);

            // Switching back to property carries the latest query and argument x into a new assign
            // expression.
            RuleFactory.Instance.addReactionRuleProducedAction(1, RuleFactory.ActionType.property, "Text");
            Assert.Null(rule.producedAction.invokeActionExpression);
            Assert.Equal("Text", rule.producedAction.assignActionExpression.propertyID);
            Assert.Equal("x", rule.producedAction.assignActionExpression.arguements[0].lexicalValue);
            Assert.Equal("//Menu", rule.producedAction.assignActionExpression.contextArguement[0].name);
        }

        [Fact]
        public void AQueryOnANewActionCanBecomeAnInvoke()
        {
            ReactionRule rule = NewEmptyRuleBaseWithOneRule();
            rule.producedAction = new ProducedAction();
            // No arguments are set before switching, so only the query moves over.
            RuleFactory.Instance.addReactionRuleProducedAction(1, "//Button");
            RuleFactory.Instance.addReactionRuleProducedAction(1, RuleFactory.ActionType.method, "Focus");
            Assert.Equal("Focus", rule.producedAction.invokeActionExpression.operationID);
            Assert.Equal("//Button", rule.producedAction.invokeActionExpression.contextArguement[0].name);
        }

        [Fact]
        public void TextOutsideAsciiLoadsAsWritten()
        {
            // The non-ASCII characters sit in both an element name and an attribute value of the
            // XPath.
            RuleFactory.Instance.LoadRules(TwoRules.Replace("//Window", "//Fenêtre[@Name='Größe']"));
            Assert.Equal("//Fenêtre[@Name='Größe']", RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[0].conditions);
        }

        [Fact]
        public void ARuleSetWithVariablesSerializesAndReadsBack()
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(IntegrityRuleSet));
            System.IO.StringWriter writer = new System.IO.StringWriter();
            // items and itemsElementName are parallel arrays: the single item x is tagged
            // DataVariable, and the tag must read back.
            serializer.Serialize(writer, new IntegrityRuleSet { ruleSetID = "set1", items = new object[] { "x" }, itemsElementName = new[] { ItemsChoiceType.DataVariable } });
            IntegrityRuleSet read = (IntegrityRuleSet)serializer.Deserialize(new System.IO.StringReader(writer.ToString()));
            Assert.Equal("set1", read.ruleSetID);
            Assert.Equal(new[] { ItemsChoiceType.DataVariable }, read.itemsElementName);
        }

        [Fact]
        public void PostConditionSplitsArgumentNamesFromTheClassID()
        {
            ReactionRule rule = NewEmptyRuleBaseWithOneRule();
            rule.postcondition = new PostCondition();
            rule.postcondition.objectClassificationAtom = new ObjectClassificationAtom();
            // The atom starts with two empty argument slots, which the first call fills.
            rule.postcondition.objectClassificationAtom.arguements = new ObjectVariable[2];

            // The text is split on semicolons. Each part but the last names an argument in order,
            // and the last is the classID: a;b;Person gives a, b and Person.
            RuleFactory.Instance.addReactionRulePostCondition(1, "a;b;Person");
            Assert.Equal("a", rule.postcondition.objectClassificationAtom.arguements[0].name);
            Assert.Equal("b", rule.postcondition.objectClassificationAtom.arguements[1].name);
            Assert.Equal("Person", rule.postcondition.objectClassificationAtom.classID);

            // With no semicolon, the whole text becomes the classID and the arguments set before
            // are kept.
            RuleFactory.Instance.addReactionRulePostCondition(1, "Animal");
            Assert.Equal("Animal", rule.postcondition.objectClassificationAtom.classID);
            Assert.Equal("a", rule.postcondition.objectClassificationAtom.arguements[0].name);
        }
    }
}
