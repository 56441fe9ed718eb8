// Stand-in for Windows Workflow Foundation 3 (not in Mono): rule definitions as the rules XAML holds
// them, with System.CodeDom conditions and actions evaluated against the workflow by reflection.
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Workflow.ComponentModel;

namespace System.Workflow.Activities.Rules
{
    public enum RuleChainingBehavior { None, UpdateOnly, Full }

    public enum RuleReevaluationBehavior { Never, Always }

    public class RuleDefinitions
    {
        private readonly List<RuleSet> _ruleSets = new List<RuleSet>();
        private readonly List<RuleCondition> _conditions = new List<RuleCondition>();

        public List<RuleSet> RuleSets
        {
            get { return _ruleSets; }
        }

        public List<RuleCondition> Conditions
        {
            get { return _conditions; }
        }

        internal RuleSet GetRuleSet(string name)
        {
            foreach (RuleSet set in _ruleSets)
                if (set.Name == name) return set;
            throw new InvalidOperationException("Rule set " + name + " is not defined.");
        }

        internal RuleCondition GetCondition(string name)
        {
            foreach (RuleCondition condition in _conditions)
                if (condition.Name == name) return condition;
            throw new InvalidOperationException("Condition " + name + " is not defined.");
        }
    }

    public class RuleSet
    {
        private readonly List<Rule> _rules = new List<Rule>();

        public string Name { get; set; }
        public string Description { get; set; }
        public RuleChainingBehavior ChainingBehavior { get; set; }

        public List<Rule> Rules
        {
            get { return _rules; }
        }

        /// <summary>
        /// Each active rule once, by descending Priority and, within one priority, by Name: its
        /// then-actions when its condition holds, else its else-actions.
        /// </summary>
        internal void Execute(object target)
        {
            // ChainingBehavior and each rule's ReevaluationBehavior are ignored, so every active
            // rule runs just once, unlike Workflow Foundation, which with chaining can run a rule
            // again after a later action changes a value its condition reads.
            foreach (Rule rule in _rules.Where(r => r.Active).OrderByDescending(r => r.Priority).ThenBy(r => r.Name, StringComparer.Ordinal))
            {
                bool holds = rule.Condition == null || rule.Condition.Evaluate(target);
                foreach (RuleAction action in holds ? rule.ThenActions : rule.ElseActions)
                    action.Execute(target);
            }
        }
    }

    public class Rule
    {
        private readonly List<RuleAction> _thenActions = new List<RuleAction>();
        private readonly List<RuleAction> _elseActions = new List<RuleAction>();

        public Rule()
        {
            Active = true;
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public int Priority { get; set; }
        public bool Active { get; set; }
        public RuleReevaluationBehavior ReevaluationBehavior { get; set; }
        public RuleCondition Condition { get; set; }

        public List<RuleAction> ThenActions
        {
            get { return _thenActions; }
        }

        public List<RuleAction> ElseActions
        {
            get { return _elseActions; }
        }
    }

    public abstract class RuleCondition
    {
        public abstract string Name { get; set; }

        internal abstract bool Evaluate(object target);
    }

    public sealed class RuleExpressionCondition : RuleCondition
    {
        public override string Name { get; set; }
        public CodeExpression Expression { get; set; }

        internal override bool Evaluate(object target)
        {
            return (bool)CodeDomEvaluator.Evaluate(Expression, target);
        }
    }

    /// <summary>A condition of an activity that names one of the workflow's rule conditions.</summary>
    public class RuleConditionReference : ActivityCondition
    {
        public string ConditionName { get; set; }

        internal override bool Evaluate(Activity activity)
        {
            Activity root = activity.Root;
            return root.Rules.GetCondition(ConditionName).Evaluate(root);
        }
    }

    public class RuleSetReference
    {
        public string RuleSetName { get; set; }
    }

    public abstract class RuleAction
    {
        internal abstract void Execute(object target);
    }

    public class RuleStatementAction : RuleAction
    {
        public CodeStatement CodeDomStatement { get; set; }

        internal override void Execute(object target)
        {
            CodeDomEvaluator.Execute(CodeDomStatement, target);
        }
    }

    /// <summary>Evaluates the CodeDom expressions and statements that rules are written in.</summary>
    internal static class CodeDomEvaluator
    {
        internal static void Execute(CodeStatement statement, object target)
        {
            CodeAssignStatement assign = statement as CodeAssignStatement;
            if (assign != null)
            {
                object value = Evaluate(assign.Right, target);
                CodePropertyReferenceExpression property = assign.Left as CodePropertyReferenceExpression;
                if (property == null)
                    throw new NotSupportedException("Only properties can be assigned by the rules.");
                object owner = Evaluate(property.TargetObject, target);
                PropertyInfo info = owner.GetType().GetProperty(property.PropertyName);
                info.SetValue(owner, Convert.ChangeType(value, info.PropertyType), null);
                return;
            }
            Evaluate(((CodeExpressionStatement)statement).Expression, target);
        }

        internal static object Evaluate(CodeExpression expression, object target)
        {
            if (expression is CodeThisReferenceExpression)
                return target;
            if (expression is CodePrimitiveExpression)
                return ((CodePrimitiveExpression)expression).Value;
            CodePropertyReferenceExpression property = expression as CodePropertyReferenceExpression;
            if (property != null)
            {
                object owner = Evaluate(property.TargetObject, target);
                return owner.GetType().GetProperty(property.PropertyName).GetValue(owner, null);
            }
            CodeMethodInvokeExpression invoke = expression as CodeMethodInvokeExpression;
            if (invoke != null)
            {
                object owner = Evaluate(invoke.Method.TargetObject, target);
                object[] arguments = invoke.Parameters.Cast<CodeExpression>().Select(p => Evaluate(p, target)).ToArray();
                // The first public method with the right name and argument count is taken, without
                // the overload resolution on argument types that Workflow Foundation's rules
                // perform.
                MethodInfo method = owner.GetType().GetMethods()
                    .First(m => m.Name == invoke.Method.MethodName && m.GetParameters().Length == arguments.Length);
                ParameterInfo[] parameters = method.GetParameters();
                for (int i = 0; i < arguments.Length; i++)
                    arguments[i] = Convert.ChangeType(arguments[i], parameters[i].ParameterType);
                return method.Invoke(owner, arguments);
            }
            CodeBinaryOperatorExpression binary = expression as CodeBinaryOperatorExpression;
            if (binary != null)
                return EvaluateBinary(binary, target);
            // Field references, casts, indexers and every other expression kind throw here, while
            // Workflow Foundation's rules evaluate them.
            throw new NotSupportedException("CodeDom expression " + expression.GetType().Name + " is not supported by the rules.");
        }

        private static object EvaluateBinary(CodeBinaryOperatorExpression binary, object target)
        {
            object left = Evaluate(binary.Left, target);
            // The boolean operators do not evaluate their right side when the left decides.
            if (binary.Operator == CodeBinaryOperatorType.BooleanAnd)
                return (bool)left && (bool)Evaluate(binary.Right, target);
            if (binary.Operator == CodeBinaryOperatorType.BooleanOr)
                return (bool)left || (bool)Evaluate(binary.Right, target);
            object right = Evaluate(binary.Right, target);
            switch (binary.Operator)
            {
                case CodeBinaryOperatorType.ValueEquality:
                    return object.Equals(left, right);
                case CodeBinaryOperatorType.Add:
                    return Convert.ToInt32(left) + Convert.ToInt32(right);
            }
            // Comparisons such as LessThan, and any arithmetic other than Add, throw in this stub,
            // while Workflow Foundation's rules support them.
            throw new NotSupportedException("Operator " + binary.Operator + " is not supported by the rules.");
        }
    }
}
