/*
 * Turns the reaction rules held by the shared RuleFactory into the text of the generated Actions
 * class. GenerateCode first runs GetActionCodeFromR2ML, which lists each rule's method name and
 * maps it to the argument text that ActionCode builds for its call. Both collections then go to
 * the Actions.vm NVelocity template embedded in this assembly. Rules must already be loaded into
 * RuleFactory, or GenerateCode throws.
 */
using System;
using System.Collections.Generic;
using NVelocityTemplateEngine;
using NVelocityTemplateEngine.Interfaces;
using R2ML;
using System.Collections;

namespace EventAbstractionAPI.CodeGenerator
{
    public class ActionsBuilder
    {
        /// <summary>
        /// Method names in rule order. A name stays here even when its action code could not be
        /// built, because it is added before the action is read.
        /// </summary>
        private ArrayList _actionList = new ArrayList();
        /// <summary>
        /// Maps each method name to its argument text. Hashtable.Add throws on a repeated name and
        /// the loop's catch absorbs it, so the first rule with that name keeps its code.
        /// </summary>
        private IDictionary _actionCodeList = new Hashtable();


        #region Public Methods

        internal string GenerateCode()
        {

            GetActionCodeFromR2ML();

            string templateAssemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            string templateDirectoryRoot = "EventAbstractionAPI.CodeGenerator";

            // Templates are loaded from the executing assembly's embedded resources under the root
            // given above.
            INVelocityEngine engine = NVelocityEngineFactory.CreateNVelocityAssemblyEngine(templateAssemblyName, templateDirectoryRoot, true);
            IDictionary context = new System.Collections.Hashtable();

            context.Add("namespace", "WindowsApplication");
            context.Add("Actions", _actionList);
            context.Add("ActionCode", _actionCodeList);



            return engine.Process(context, "Resources.Actions.vm");

        }
        #endregion

        #region Private Methods

        private void GetActionCodeFromR2ML()
        {
            if (RuleFactory.Instance.Initialized())
            {
                foreach (ReactionRule r in RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList)
                {
                    try
                    {


                        // A rule lacking documentation, source code, a method instance or a
                        // context argument throws here or below and is skipped by the catch.
                        string method = r.Documentation.SourceCode.MethodInstance.Name;
                        _actionList.Add(method);
                        // Each rule's own action becomes its entry, keyed by its method.
                        if (r.producedAction.invokeActionExpression != null)
                        {
                            // An invoke action becomes a Method call: the first context argument
                            // names the target, and every argument is passed on.
                            _actionCodeList.Add(method, ActionCode(r.producedAction.invokeActionExpression.contextArguement[0].name,
                                "ApplicationObjectModel.CallType.Method", r.producedAction.invokeActionExpression.operationID,
                                r.producedAction.invokeActionExpression.arguements));
                        }
                        else
                        {
                            if (r.producedAction.assignActionExpression != null)
                            {
                                // An assign action becomes a Property call with only its first
                                // argument as the value. A rule with neither expression gets a
                                // list entry but no code.
                                _actionCodeList.Add(method, ActionCode(r.producedAction.assignActionExpression.contextArguement[0].name,
                                    "ApplicationObjectModel.CallType.Property", r.producedAction.assignActionExpression.propertyID,
                                    new TypedLiteral[] { r.producedAction.assignActionExpression.arguements[0] }));
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        //generally ignore the unsupported types
                    }
                }
            }
            else
            {
                throw new Exception("load the r2ml rule list first");

            }


        }

        /// <summary>
        /// The arguments of AOM.Execute for one action, joined with commas: for example
        /// "xpath://TextBox1", ApplicationObjectModel.CallType.Method, "Select", "note", 4.
        /// String values (datatypeID string in any case) become C# string literals, others stay as
        /// written; an empty untyped value, as the table writes a call without parameters such as
        /// open(), adds no argument.
        /// </summary>
        private string ActionCode(string query, string calltype, string call, TypedLiteral[] arguments)
        {
            string code = WrapInQuotes(query) + ", " + calltype + ", " + WrapInQuotes(call);
            foreach (TypedLiteral argument in arguments)
            {
                // A string-typed empty value still becomes "" (two characters), so it passes the
                // test below as an empty literal; only non-string empty values are dropped.
                string value = string.Equals(argument.datatypeID, "string", StringComparison.OrdinalIgnoreCase) ? WrapInQuotes(argument.lexicalValue) : argument.lexicalValue;
                if (!string.IsNullOrEmpty(value))
                {
                    code += ", " + value;
                }
            }
            return code;
        }
        /// <summary>
        /// For example, the text say "hi" becomes "say \"hi\"", and null becomes an empty literal.
        /// </summary>
        private string WrapInQuotes(string message)
        {
            // Backslashes and quotes are escaped, so the literal holds the text as written.
            return "\"" + (message ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }


        #endregion
    }
}
