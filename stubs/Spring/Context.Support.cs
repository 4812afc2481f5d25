// Replaces part of Spring.NET (Spring.Context.Support): the context registry that reads the
// "spring/context" section of Web.config, its section handler, and a message source given in the
// object definitions.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;

namespace Spring.Context.Support
{
    /// <summary>
    /// Holds the one application context of the process, built from the resources of the
    /// "spring/context" configuration section.
    /// </summary>
    public static class ContextRegistry
    {
        private static readonly object Sync = new object();
        private static IApplicationContext context;

        public static IApplicationContext GetContext()
        {
            lock (Sync)
            {
                if (context == null)
                {
                    string[] resources = (string[])ConfigurationManager.GetSection("spring/context");
                    if (resources == null) throw new ConfigurationErrorsException("No spring/context section in the configuration");
                    context = new XmlApplicationContext(resources);
                }
                return context;
            }
        }
    }

    /// <summary>
    /// Reads &lt;context&gt;&lt;resource uri="~/Config/objects.xml"/&gt;...&lt;/context&gt; into the list of uris.
    /// </summary>
    public class ContextHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            return section.ChildNodes.OfType<XmlElement>()
                .Where(e => e.LocalName == "resource")
                .Select(e => e.GetAttribute("uri"))
                .ToArray();
        }
    }

    /// <summary>
    /// Messages given in the definitions: Messages maps a key to a text with {0}-style placeholders for
    /// the arguments. A key without text gives the key itself.
    /// </summary>
    public class StaticMessageSource : IMessageSource
    {
        public IDictionary<string, string> Messages { get; set; } = new Dictionary<string, string>();

        public string GetMessage(string name, params object[] arguments)
        {
            string text;
            if (name == null || !Messages.TryGetValue(name, out text)) return name;
            return arguments == null || arguments.Length == 0 ? text : string.Format(text, arguments);
        }
    }
}
