using System;
using System.Collections.Generic;
using NVelocityTemplateEngine;
using NVelocityTemplateEngine.Interfaces;
using R2ML;
using System.Collections;

namespace EventAbstractionAPI.CodeGenerator
{
    /// <summary>
    /// Builds the actions class text from the loaded rules through the Actions.vm template embedded
    /// in this assembly.
    /// </summary>
    public class ActionsBuilder
    {
        private ArrayList _actionList = new ArrayList();
        private ArrayList _actionCodeList = new ArrayList();
        private string _query;
        private string _calltype;
        private string _call;
        private string _args;


        #region Public Methods

        internal string GenerateCode()
        {

            GetActionCodeFromR2ML();

            string templateAssemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            string templateDirectoryRoot = "EventAbstractionAPI.CodeGenerator";

            // Templates are read as embedded resources of the executing assembly under the given
            // root namespace.
            INVelocityEngine engine = NVelocityEngineFactory.CreateNVelocityAssemblyEngine(templateAssemblyName, templateDirectoryRoot, true);
            IDictionary context = new System.Collections.Hashtable();

            context.Add("namespace", "WindowsApplication");
            context.Add("Actions", _actionList);
            context.Add("ActionCode", _actionCodeList);
            context.Add("query", _query);
            context.Add("calltype", _calltype);
            context.Add("call", _call);
            context.Add("args", _args);



            string result = engine.Process(context, "Resources.Actions.vm");
            return result;

        }
        #endregion

        #region Private Methods

        private void GetActionCodeFromR2ML()
        {
            string[] argumentlist = new string[1];
            if (RuleFactory.Instance.Initialized())
            {
                foreach (ReactionRule r in RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList)
                {
                    try
                    {


                        // The method name is added before the action is examined, so a rule whose
                        // action later throws still keeps its name in the list.
                        _actionList.Add(r.Documentation.SourceCode.MethodInstance.Name);
                        if (r.producedAction.invokeActionExpression != null)
                        {
                            // Values are quoted so the template emits them as C# string literals.
                            _query = WrapInQuotes(r.producedAction.invokeActionExpression.contextArguement[0].name);
                            _calltype = "ApplicationObjectModel.CallType.Method";

                            _call = WrapInQuotes(r.producedAction.invokeActionExpression.operationID);
                            // _query, _calltype, _call and the argument list are overwritten for
                            // each rule, so only the last supported rule's values reach the
                            // template.
                            argumentlist = new string[r.producedAction.invokeActionExpression.arguements.Length];
                            for (int j = 0; j < r.producedAction.invokeActionExpression.arguements.Length; j++)
                            {
                                argumentlist[j] = r.producedAction.invokeActionExpression.arguements[j].lexicalValue;
                            }
                        }
                        else
                        {
                            if (r.producedAction.assignActionExpression != null)
                            {
                                _query = WrapInQuotes(r.producedAction.assignActionExpression.contextArguement[0].name);
                                _calltype = "ApplicationObjectModel.CallType.Property";
                                _call = WrapInQuotes(r.producedAction.assignActionExpression.propertyID);
                                argumentlist = new string[1];
                                // A property assignment takes only its first argument as the
                                // value.
                                argumentlist[0] = r.producedAction.assignActionExpression.arguements[0].lexicalValue;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        //generally ignore the unsupported types
                    }
                }
                // Joins the arguments with commas and no spaces; for example "1", "2", "3" gives
                // 1,2,3.
                _args = "";
                for (int k = 0; k < argumentlist.Length; k++)
                {
                    if (k + 1 != argumentlist.Length)
                    {
                        _args = _args + argumentlist[k] + ",";
                    }
                    else
                    {
                        _args += argumentlist[k];
                    }
                }
            }
            else
            {
                throw new Exception("load the r2ml rule list first");

            }


        }
        private string WrapInQuotes(string message)
        {
            return "\"" + message + "\"";
        }


        #endregion
    }
}
