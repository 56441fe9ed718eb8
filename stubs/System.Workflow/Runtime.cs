// Stand-in for Windows Workflow Foundation 3 (not in Mono): the runtime creates a workflow from
// markup and rules (or from a type), sets its named arguments, and runs it on a worker thread.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using System.Workflow.Activities.Rules;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;

namespace System.Workflow.Runtime
{
    public class WorkflowRuntime : IDisposable
    {
        public event EventHandler<WorkflowCompletedEventArgs> WorkflowCompleted;
        public event EventHandler<WorkflowTerminatedEventArgs> WorkflowTerminated;

        public WorkflowInstance CreateWorkflow(Type workflowType, Dictionary<string, object> namedArgumentValues)
        {
            return Create((Activity)Activator.CreateInstance(workflowType), namedArgumentValues);
        }

        /// <summary>
        /// Markup or rules that cannot be read fail validation, as in Workflow Foundation.
        /// </summary>
        public WorkflowInstance CreateWorkflow(XmlReader workflowDefinitionReader, XmlReader rulesReader, Dictionary<string, object> namedArgumentValues)
        {
            Activity root;
            try
            {
                WorkflowMarkupSerializer serializer = new WorkflowMarkupSerializer();
                root = (Activity)serializer.Deserialize(workflowDefinitionReader);
                if (rulesReader != null)
                    root.Rules = (RuleDefinitions)serializer.Deserialize(rulesReader);
            }
            catch (Exception e)
            {
                ValidationErrorCollection errors = new ValidationErrorCollection();
                errors.Add(new ValidationError(e.Message));
                throw new WorkflowValidationFailedException("The workflow failed validation.", errors);
            }
            return Create(root, namedArgumentValues);
        }

        private WorkflowInstance Create(Activity root, Dictionary<string, object> namedArgumentValues)
        {
            if (namedArgumentValues != null)
            {
                foreach (KeyValuePair<string, object> argument in namedArgumentValues)
                {
                    System.Reflection.PropertyInfo property = root.GetType().GetProperty(argument.Key);
                    if (property == null) throw new ArgumentException("The workflow has no property " + argument.Key, "namedArgumentValues");
                    property.SetValue(root, argument.Value, null);
                }
            }
            return new WorkflowInstance(this, root);
        }

        internal void OnCompleted(WorkflowInstance instance)
        {
            EventHandler<WorkflowCompletedEventArgs> handler = WorkflowCompleted;
            if (handler != null)
                handler(this, new WorkflowCompletedEventArgs(instance));
        }

        internal void OnTerminated(WorkflowInstance instance)
        {
            EventHandler<WorkflowTerminatedEventArgs> handler = WorkflowTerminated;
            if (handler != null)
                handler(this, new WorkflowTerminatedEventArgs(instance));
        }

        /// <summary>The stand-in holds no threads or services of its own: it lets go of its subscribers.</summary>
        public void Dispose()
        {
            WorkflowCompleted = null;
            WorkflowTerminated = null;
        }
    }

    public class WorkflowInstance
    {
        private readonly WorkflowRuntime _runtime;
        private readonly Activity _root;

        internal WorkflowInstance(WorkflowRuntime runtime, Activity root)
        {
            _runtime = runtime;
            _root = root;
        }

        /// <summary>
        /// Runs the workflow on a worker thread of its own, so that a busy thread pool cannot hold
        /// it back; WorkflowCompleted follows its end.
        /// </summary>
        public void Start()
        {
            Thread worker = new Thread(delegate()
            {
                try
                {
                    _root.Run();
                }
                catch (Exception)
                {
                    // A workflow that throws is terminated and does not complete.
                    _runtime.OnTerminated(this);
                    return;
                }
                _runtime.OnCompleted(this);
            });
            worker.IsBackground = true;
            worker.Start();
        }
    }

    public class WorkflowEventArgs : EventArgs
    {
        private readonly WorkflowInstance _instance;

        internal WorkflowEventArgs(WorkflowInstance instance)
        {
            _instance = instance;
        }

        public WorkflowInstance WorkflowInstance
        {
            get { return _instance; }
        }
    }

    /// <summary>
    /// There are no OutputParameters here, unlike Workflow Foundation's WorkflowCompletedEventArgs,
    /// which carries the workflow's output property values.
    /// </summary>
    public class WorkflowCompletedEventArgs : WorkflowEventArgs
    {
        internal WorkflowCompletedEventArgs(WorkflowInstance instance)
            : base(instance)
        {
        }
    }

    /// <summary>
    /// Unlike Workflow Foundation's WorkflowTerminatedEventArgs, these args carry no Exception, so
    /// handlers cannot see why the workflow ended.
    /// </summary>
    public class WorkflowTerminatedEventArgs : WorkflowEventArgs
    {
        internal WorkflowTerminatedEventArgs(WorkflowInstance instance)
            : base(instance)
        {
        }
    }
}

namespace System.Workflow.ComponentModel.Compiler
{
    public class ValidationError
    {
        private readonly string _errorText;

        public ValidationError(string errorText)
        {
            _errorText = errorText;
        }

        public string ErrorText
        {
            get { return _errorText; }
        }

        public override string ToString()
        {
            return "error: " + _errorText;
        }
    }

    public class ValidationErrorCollection : List<ValidationError>
    {
    }

    public class WorkflowValidationFailedException : Exception
    {
        private readonly ValidationErrorCollection _errors;

        public WorkflowValidationFailedException(string message, ValidationErrorCollection errors)
            : base(message)
        {
            _errors = errors;
        }

        public ValidationErrorCollection Errors
        {
            get { return _errors; }
        }
    }
}
