/*
 * Turns each reaction rule loaded in RuleFactory into one generated C# statement and renders the
 * results with an NVelocity template embedded in this assembly. GenerateCode first fills two
 * parallel lists from the rule base: method names, and statements at matching indexes. It then
 * passes both lists to the template as "Actions" and "ActionCode". An invoke action becomes a
 * method call with its arguments, an assign action becomes a property assignment, and string
 * values are escaped and quoted.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using NVelocityTemplateEngine.Interfaces;
using NVelocityTemplateEngine;
using System.Reflection;
using R2ML;

namespace CodeGenerator
{
    public class ActionsBuilder
    {
        /// <summary>
        /// Holds method names from each rule's documentation, in rule order; entry i pairs with
        /// entry i of _actionCodeList.
        /// </summary>
        private ArrayList _actionList = new ArrayList();
        /// <summary>
        /// Holds one generated statement, possibly empty, per name in _actionList. Both lists only
        /// grow, so each GenerateCode call on the same builder appends another full set.
        /// </summary>
        private ArrayList _actionCodeList = new ArrayList();

        internal string GenerateCode()
        {
            // Must run before the context is built; it throws when no rules are loaded, so nothing
            // is rendered then.
            GetActionCodeFromR2ML();
            // The template is looked up as a resource of the executing assembly, by the assembly's
            // short name.
            string assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            INVelocityEngine engine = NVelocityEngineFactory.CreateNVelocityAssemblyEngine(assemblyName, true);

            IDictionary context = new Hashtable();
            context.Add("namespace", "mynamespace");
            context.Add("Actions", _actionList);
            context.Add("ActionCode", _actionCodeList);
            return engine.Process(context, "Resources.Actions.vm");
        }

        private void GetActionCodeFromR2ML()
        {
            if (!RuleFactory.Instance.Initialized())
            {
                throw new Exception("load the r2ml rule list first");
            }
            foreach (ReactionRule rule in RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList)
            {
                try
                {
                    // The name is added before the action is read; a rule that fails, or has neither
                    // action kind, gets an empty statement below, so the two lists stay in step.
                    _actionList.Add(rule.Documentation.SourceCode.MethodInstance.Name);
                    if (rule.producedAction.invokeActionExpression != null)
                    {
                        string operationID = rule.producedAction.invokeActionExpression.operationID;
                        string parameters = "";
                        // Arguments are joined with ", ": operationID Show with a string a"b and
                        // an integer 3 gives Show("a\"b", 3);.
                        for (int i = 0; i < rule.producedAction.invokeActionExpression.arguements.Length; i++)
                        {
                            if (i > 0)
                            {
                                parameters += ", ";
                            }
                            // Only string values are quoted, with their backslashes and quotes
                            // escaped; other types are written out literally.
                            if (rule.producedAction.invokeActionExpression.arguements[i].datatypeID.ToLower() == "string")
                            {
                                parameters = parameters + "\"" + Escape(rule.producedAction.invokeActionExpression.arguements[i].lexicalValue) + "\"";
                            }
                            else
                            {
                                parameters += rule.producedAction.invokeActionExpression.arguements[i].lexicalValue;
                            }
                        }
                        _actionCodeList.Add(operationID + "(" + parameters + ");");

                    }
                    else if (rule.producedAction.assignActionExpression != null)
                    {
                        string operationID = rule.producedAction.assignActionExpression.propertyID;
                        // Only the first argument is used as the value: propertyID Title with the
                        // string Hi gives Title = "Hi";.
                        string parameters = rule.producedAction.assignActionExpression.arguements[0].lexicalValue;
                        if (rule.producedAction.assignActionExpression.arguements[0].datatypeID.ToLower() == "string")
                        {
                            _actionCodeList.Add(operationID + " = \"" + Escape(parameters) + "\";");
                        }
                        else
                        {
                            _actionCodeList.Add(operationID + " = " + parameters + ";");
                        }
                    }
                }
                catch (Exception)
                {
                }
                if (_actionCodeList.Count < _actionList.Count)
                {
                    _actionCodeList.Add("");
                }
            }
        }

        private static string Escape(string value)
        {
            // Backslashes are doubled before quotes are escaped, so the backslash added for a
            // quote is not doubled again: a"b\ becomes a\"b\\. Null becomes an empty string.
            return (value ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

    }
}
