using System.Collections.Generic;
using Xunit;
using NVelocityTemplateEngine.Interfaces;
using NVelocityTemplateEngine;
using System.Collections;
using EventAbstractionAPI.RuleEngine;
using System.Xml;



namespace WorkFlowTests
{
	/// <summary>
	/// These tests create an xml document from a template. These can then be used as the parser for 
	/// the integration tests.
	/// </summary>
    public class VelocityTemplates
    {
        /// <summary>
        /// Generates a sequence rule.
        /// </summary>
        [Fact(Skip = "true")]
        public void Test1()
        {
            string result = GenerateRuleXML();
            //Check that the resulting xml document was valid / well formed.
            Assert.True(WellFormedXML(result), "Xml is not well formed. The parser through an exception");

        }


        /// <summary>
        /// Returns a valid sequence rule with the values below substituted into the template.
        /// No outputqueue nor life time so they would be generated at runtime or through the
        /// rules engine
        /// </summary>
        private string GenerateRuleXML()
        {
            // The template is loaded as an embedded resource from this assembly, so the name has
            // to match the assembly that holds Resources.SequenceRule.vm.
            string assemblyName = "TestWorkFlowLibrary";

            //get the velocity engine for the template with no class types to pass
            INVelocityEngine velocityEngine = NVelocityEngineFactory.CreateNVelocityAssemblyEngine(assemblyName , "EventAbstractionAPI.RuleEngine", true);

            //get the dictionary with parameters required by the template

            IDictionary dict = new Hashtable();
            //Add the inner events to dictionary here 
            dict.Add("EventType1", "eventType2");
            // The keys are variable names in the template and have to match it exactly; the values
            // fill the rule's two inner event types and the name of its combined event.
            dict.Add("EventType2", "eventType3");
            dict.Add("ComplexEvent", "eventType1");
            //process the template with the parameter dictionary
            return velocityEngine.Process(dict, "Resources.SequenceRule.vm");

        }

        private bool WellFormedXML(string documentString)
        {
            XmlDocument myDoc = new XmlDocument();
            try
            {
                // LoadXml checks only that the document is well-formed; nothing here checks it
                // against a schema.
                myDoc.LoadXml(documentString);
            }
            catch(XmlException)
            {
                // Any parse error counts as not well-formed, so the test reports false instead of
                // the exception.
                return false;
            }

            return true;
        }
    }
}
