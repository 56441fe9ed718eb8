/*
 * Marks a class that the Model tier lists with its methods and properties; the exact attribute
 * type must match.
 */
using System;
using EventAbstractionAPI.ApplicationObjectModel;

namespace EventAbstractionAPI.ApplicationObjectModel
{

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class ModelAttribute : System.Attribute
    {
        public ModelAttribute() 
            : base() { }
    }
}
