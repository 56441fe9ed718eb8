/*
 * Produces the event loop class text from the loaded rules. GetEventsFromR2ML records each rule's
 * triggering event type in two lists and maps it to the rule's method name. GenerateCode then
 * passes these to the CodeLoop.vm template in this assembly's resources, and it throws unless
 * RuleFactory already holds rules.
 */
using System;
using System.Collections.Generic;
using NVelocityTemplateEngine;
using NVelocityTemplateEngine.Interfaces;
using R2ML;
using System.Collections;

namespace EventAbstractionAPI.CodeGenerator
{
    public class EventLoopBuilder
    {
        private ArrayList _eventlist = new ArrayList();
        private ArrayList _ruleeventlist = new ArrayList();
        /// <summary>
        /// Keyed by event type. Nothing catches here, so two rules with the same event type make
        /// Hashtable.Add throw and GenerateCode fails.
        /// </summary>
        private IDictionary _actionlist = new Hashtable();



        #region Public Methods

        internal string GenerateCode()
        {

            GetEventsFromR2ML();

            string templateAssemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            string templateDirectoryRoot = "EventAbstractionAPI.CodeGenerator";

            INVelocityEngine engine = NVelocityEngineFactory.CreateNVelocityAssemblyEngine(templateAssemblyName, templateDirectoryRoot, true);
            IDictionary context = new System.Collections.Hashtable();

            context.Add("namespace", "WindowsApplication");
            context.Add("events", _eventlist);
            context.Add("rulelist", _ruleeventlist);
            context.Add("actionlist", _actionlist);

            return engine.Process(context, "Resources.CodeLoop.vm");
        }
        #endregion

        #region Private Methods

        private void GetEventsFromR2ML()
        {
            if (RuleFactory.Instance.Initialized())
            {
                foreach (ReactionRule r in RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList)
                {
                    // Both lists get the same value for each rule, so events and rulelist reach
                    // the template with equal contents and order.
                    _eventlist.Add(r.triggeringEvent.messageEventExpression.eventType);
                    _ruleeventlist.Add(r.triggeringEvent.messageEventExpression.eventType);
                    _actionlist.Add(r.triggeringEvent.messageEventExpression.eventType, r.Documentation.SourceCode.MethodInstance.Name);
                }
            }
            else
            {
                throw new Exception("load the r2ml rule list first");

            }

        }

        #endregion
    }
}
