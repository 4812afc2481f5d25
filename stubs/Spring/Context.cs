// Replaces part of Spring.NET (Spring.Context): the application context interface that the code asks
// for its configured objects, and the message source that turns message keys into text.
using System;

namespace Spring.Context
{
    /// <summary>
    /// The objects built from the XML object definitions.
    /// </summary>
    public interface IApplicationContext
    {
        /// <summary>
        /// The object of that id or alias, in any letter case.
        /// </summary>
        object GetObject(string name);

        /// <summary>
        /// Ids of the objects (or factory products) assignable to the type, in definition order.
        /// </summary>
        string[] GetObjectNamesForType(Type type);

        int ObjectDefinitionCount { get; }

        DateTime StartupDate { get; }
    }

    /// <summary>
    /// An object that the context hands itself to, after its properties are set and before its init-method.
    /// </summary>
    public interface IApplicationContextAware
    {
        IApplicationContext ApplicationContext { set; }
    }

    /// <summary>
    /// Turns a message key and its arguments into text.
    /// </summary>
    public interface IMessageSource
    {
        string GetMessage(string name, params object[] arguments);
    }
}
