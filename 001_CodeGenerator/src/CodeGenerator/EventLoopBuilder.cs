/*
 * Collects the triggering event type and generated method name of each loaded reaction rule and
 * renders them with the embedded CodeLoop.vm NVelocity template. GenerateCode calls
 * GetEventsFromR2ML first, which throws when RuleFactory holds no rules.
 */
using System;
using System.Collections.Generic;
using NVelocityTemplateEngine;
using System.Collections;
using System.Reflection;
using NVelocityTemplateEngine.Interfaces;
using R2ML;

namespace CodeGenerator
{
    public class EventLoopBuilder
    {
        ArrayList _eventlist = new ArrayList();
        ArrayList _ruleeventlist = new ArrayList();
        /// <summary>
        /// Maps each event type to its method name. Hashtable.Add throws ArgumentException when two
        /// rules share an event type, and GenerateCode does not catch it.
        /// </summary>
        IDictionary _actionlist = new Hashtable();

        internal string GenerateCode()
        {
            GetEventsFromR2ML();
            string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            INVelocityEngine engine = NVelocityEngineFactory.CreateNVelocityAssemblyEngine(assemblyName, true);

            IDictionary context = new Hashtable();
            context.Add("namespace", "mynamespace");
            context.Add("events", _eventlist);
            context.Add("rulelist", _ruleeventlist);
            context.Add("actionlist", _actionlist);
            return engine.Process(context, "Resources.CodeLoop.vm");
        }

        private void GetEventsFromR2ML()
        {
            if (RuleFactory.Instance.Initialized())
            {
                foreach (ReactionRule rule in RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList)
                {
                    // Both lists receive the same event types, in rule order.
                    _eventlist.Add(rule.triggeringEvent.messageEventExpression.eventType);
                    _ruleeventlist.Add(rule.triggeringEvent.messageEventExpression.eventType);
                    _actionlist.Add(rule.triggeringEvent.messageEventExpression.eventType, rule.Documentation.SourceCode.MethodInstance.Name);
                }
            }
            else
            {
                throw new Exception("load the r2ml rule list first");
            }
        }
    }
}
