// Replaces part of Spring.NET (Spring.Context.Support.XmlApplicationContext): builds objects from the
// XML object definitions and validator definitions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Spring.Core;
using Spring.Core.IO;
using Spring.Objects.Factory;
using Spring.Util;
using Spring.Validation;
using Spring.Validation.Actions;

namespace Spring.Context.Support
{
    /// <summary>
    /// The objects of one or more XML files. Object elements (namespace http://www.springframework.net):
    /// &lt;object id name type singleton init-method abstract parent factory-object factory-method&gt; with
    /// &lt;property name value|ref&gt; and
    /// &lt;constructor-arg value|ref&gt;, whose value may also be a child &lt;value&gt;, &lt;ref object&gt;, &lt;list&gt;,
    /// &lt;dictionary&gt;&lt;entry key value|value-ref&gt;, &lt;null/&gt; or a nested &lt;object&gt;. Validator elements
    /// (namespace http://www.springframework.net/validation): &lt;group&gt;, &lt;required&gt;, &lt;regex&gt;,
    /// &lt;condition&gt;, &lt;validator type&gt; (attributes id, test, when), &lt;property name value|ref&gt;,
    /// &lt;ref name&gt;, &lt;message id providers&gt; with &lt;param value&gt;.
    /// Names ignore letter case; singletons are made on first use; a later definition of an id replaces an
    /// earlier one. A child of a parent definition takes the parent's type, singleton, init-method, factory and
    /// constructor-args where it gives none, and the parent's properties that it does not set itself. An
    /// object with factory-object is what that object's factory-method returns (called with the
    /// constructor-args).
    /// </summary>
    public class XmlApplicationContext : IApplicationContext
    {
        private static readonly XNamespace V = "http://www.springframework.net/validation";

        /// <summary>
        /// Lookup ignores letter case, so "Reports" and "reports" find the same object.
        /// Spring.NET's contexts are case-sensitive by default.
        /// </summary>
        private readonly Dictionary<string, ObjectDefinition> byName = new Dictionary<string, ObjectDefinition>(StringComparer.OrdinalIgnoreCase);
        private readonly List<ObjectDefinition> definitions = new List<ObjectDefinition>();
        private readonly Dictionary<ObjectDefinition, object> singletons = new Dictionary<ObjectDefinition, object>();
        private readonly object sync = new object();

        /// <summary>
        /// Paths may start with "~/" or "file://~/" (the application root).
        /// </summary>
        public XmlApplicationContext(params string[] paths)
        {
            foreach (string path in paths)
            {
                foreach (XElement element in XDocument.Load(FileSystemResource.ResolvePath(path)).Root.Elements())
                {
                    if (element.Name.LocalName == "description") continue;
                    Register(ParseDefinition(element));
                }
            }
            foreach (ObjectDefinition definition in definitions) Inherit(definition);
            // Objects are not created here; every singleton is created on its first GetObject.
            // Spring.NET's XmlApplicationContext instead creates its non-lazy singletons when the
            // context starts.
            StartupDate = DateTime.Now;
        }

        public DateTime StartupDate { get; private set; }

        public int ObjectDefinitionCount
        {
            get { return definitions.Count; }
        }

        public object GetObject(string name)
        {
            ObjectDefinition definition;
            // An unknown or abstract name throws KeyNotFoundException here, where Spring.NET
            // throws NoSuchObjectDefinitionException. A leading "&" gets no special meaning here.
            // Spring.NET uses that prefix to return the factory object itself rather than its
            // product.
            if (!byName.TryGetValue(name, out definition) || definition.Abstract) throw new KeyNotFoundException("No object named '" + name + "' is defined");
            lock (sync)
            {
                return Product(GetInstance(definition));
            }
        }

        public string[] GetObjectNamesForType(Type type)
        {
            lock (sync)
            {
                return definitions.Where(d => !d.Abstract && type.IsAssignableFrom(ProductType(d))).Select(d => d.Id).ToArray();
            }
        }

        #region Creation

        private Type ProductType(ObjectDefinition definition)
        {
            if (definition.FactoryObject != null)
            {
                ObjectDefinition factory = byName[definition.FactoryObject];
                return ProductType(factory).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .First(m => m.Name == definition.FactoryMethod).ReturnType;
            }
            Type type = definition.GetObjectType();
            if (definition.FactoryMethod != null) return type.GetMethods(BindingFlags.Static | BindingFlags.Public).First(m => m.Name == definition.FactoryMethod).ReturnType;
            return typeof(IFactoryObject).IsAssignableFrom(type) ? ((IFactoryObject)GetInstance(definition)).ObjectType : type;
        }

        private static object Product(object instance)
        {
            IFactoryObject factory = instance as IFactoryObject;
            return factory == null ? instance : factory.GetObject();
        }

        private object GetInstance(ObjectDefinition definition)
        {
            object instance;
            if (definition.Singleton && singletons.TryGetValue(definition, out instance)) return instance;
            try
            {
                return Create(definition);
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown inside a constructor, factory method or init method comes
                // back as InvalidOperationException here. Spring.NET reports such failures as
                // ObjectCreationException.
                throw new InvalidOperationException("Error creating object '" + definition.Id + "': " + e.InnerException.Message, e.InnerException);
            }
        }

        private object Create(ObjectDefinition definition)
        {
            object[] args = definition.ConstructorArgs.Select(Resolve).ToArray();
            object instance;
            if (definition.FactoryObject != null)
            {
                object factory = GetObject(definition.FactoryObject);
                instance = Invoke(factory.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == definition.FactoryMethod), args, (m, a) => m.Invoke(factory, a));
            }
            else if (definition.FactoryMethod != null)
            {
                // A static factory method of the object's type.
                instance = Invoke(definition.GetObjectType().GetMethods(BindingFlags.Static | BindingFlags.Public)
                    .Where(m => m.Name == definition.FactoryMethod), args, (m, a) => m.Invoke(null, a));
            }
            else
            {
                instance = args.Length == 0 ? Activator.CreateInstance(definition.GetObjectType(), true)
                    : Invoke(definition.GetObjectType().GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), args, (c, a) => ((ConstructorInfo)c).Invoke(a));
            }
            Type type = instance.GetType();
            // Kept before the properties are set, so singletons that refer to each other can be made.
            if (definition.Singleton) singletons[definition] = instance;

            foreach (KeyValuePair<string, object> property in definition.Properties)
            {
                PropertyInfo info = ReflectionUtils.FindProperty(type, property.Key);
                if (info == null || info.GetSetMethod(true) == null)
                    throw new MissingMemberException("Object '" + definition.Id + "': " + type.FullName + " has no writable property " + property.Key);
                info.GetSetMethod(true).Invoke(instance, new[] { TypeConversionUtils.ConvertValueIfNecessary(info.PropertyType, Resolve(property.Value)) });
            }

            IApplicationContextAware aware = instance as IApplicationContextAware;
            // Between setting properties and calling the init method, the stub runs only this
            // context callback. Spring.NET also calls IInitializingObject.AfterPropertiesSet and
            // the name and factory aware callbacks before the init-method.
            if (aware != null) aware.ApplicationContext = this;

            if (!string.IsNullOrEmpty(definition.InitMethod))
            {
                MethodInfo init = type.GetMethod(definition.InitMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (init == null) throw new MissingMethodException(type.FullName, definition.InitMethod);
                init.Invoke(instance, null);
            }
            return instance;
        }

        /// <summary>
        /// Calls the first of the constructors or methods whose parameters take the arguments.
        /// </summary>
        private static object Invoke(IEnumerable<MethodBase> candidates, object[] args, Func<MethodBase, object[], object> call)
        {
            foreach (MethodBase candidate in candidates.Where(c => c.GetParameters().Length == args.Length))
            {
                object[] converted;
                try
                {
                    converted = candidate.GetParameters().Select((p, i) => TypeConversionUtils.ConvertValueIfNecessary(p.ParameterType, args[i])).ToArray();
                }
                catch (Exception)
                {
                    continue;
                }
                return call(candidate, converted);
            }
            throw new MissingMethodException("No constructor or factory method takes the " + args.Length + " argument(s) given");
        }

        private void Inherit(ObjectDefinition definition)
        {
            if (definition.Parent == null || definition.Inherited) return;
            definition.Inherited = true;
            ObjectDefinition parent = byName[definition.Parent];
            Inherit(parent);
            definition.TypeName = definition.TypeName ?? parent.TypeName;
            definition.ObjectType = definition.ObjectType ?? (definition.TypeName == parent.TypeName ? parent.ObjectType : null);
            definition.SingletonAttribute = definition.SingletonAttribute ?? parent.SingletonAttribute;
            definition.InitMethod = definition.InitMethod ?? parent.InitMethod;
            definition.FactoryObject = definition.FactoryObject ?? parent.FactoryObject;
            definition.FactoryMethod = definition.FactoryMethod ?? parent.FactoryMethod;
            if (definition.ConstructorArgs.Count == 0) definition.ConstructorArgs.AddRange(parent.ConstructorArgs);
            definition.Properties.InsertRange(0, parent.Properties.Where(p => !definition.Properties.Any(c => c.Key == p.Key)));
        }

        private object Resolve(object value)
        {
            if (value is ObjectRef reference) return GetObject(reference.Name);
            if (value is ListValue list) return list.Select(Resolve).ToList();
            if (value is DictionaryValue dictionary)
            {
                Dictionary<object, object> result = new Dictionary<object, object>();
                foreach (KeyValuePair<string, object> entry in dictionary) result[entry.Key] = Resolve(entry.Value);
                return result;
            }
            if (value is ObjectDefinition inner) return Product(GetInstance(inner));
            return value;
        }

        #endregion

        #region Parsing

        private void Register(object parsed)
        {
            ObjectDefinition definition = parsed as ObjectDefinition;
            if (definition == null) throw new FormatException("Not an object definition at the top level");
            if (definition.Id == null) definition.Id = definition.TypeName + "#" + definitions.Count;
            definitions.RemoveAll(d => string.Equals(d.Id, definition.Id, StringComparison.OrdinalIgnoreCase));
            definitions.Add(definition);
            byName[definition.Id] = definition;
            foreach (string alias in definition.Aliases) byName[alias] = definition;
        }

        private object ParseDefinition(XElement element)
        {
            if (element.Name.Namespace == V) return ParseValidator(element);
            if (element.Name.LocalName != "object") throw new FormatException("Unknown element " + element.Name);
            ObjectDefinition definition = new ObjectDefinition
            {
                Id = (string)element.Attribute("id"),
                TypeName = (string)element.Attribute("type"),
                SingletonAttribute = element.Attribute("singleton") == null ? (bool?)null : (string)element.Attribute("singleton") != "false",
                InitMethod = (string)element.Attribute("init-method"),
                Abstract = (string)element.Attribute("abstract") == "true",
                Parent = (string)element.Attribute("parent"),
                FactoryObject = (string)element.Attribute("factory-object"),
                FactoryMethod = (string)element.Attribute("factory-method"),
            };
            string names = (string)element.Attribute("name");
            if (names != null) definition.Aliases.AddRange(names.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries));
            if (definition.Id == null && definition.Aliases.Count > 0) definition.Id = definition.Aliases[0];
            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName == "property") definition.Properties.Add(new KeyValuePair<string, object>((string)child.Attribute("name"), ParseValueOf(child)));
                else if (child.Name.LocalName == "constructor-arg") definition.ConstructorArgs.Add(ParseValueOf(child));
                else throw new FormatException("Unknown element " + child.Name + " in object " + definition.Id);
            }
            return definition;
        }

        /// <summary>
        /// The value of a property or constructor-arg: its value or ref attribute, or its child element.
        /// </summary>
        private object ParseValueOf(XElement element)
        {
            if (element.Attribute("value") != null) return (string)element.Attribute("value");
            if (element.Attribute("ref") != null) return new ObjectRef((string)element.Attribute("ref"));
            XElement child = element.Elements().FirstOrDefault();
            if (child == null) throw new FormatException("No value for " + element);
            return ParseValue(child);
        }

        private object ParseValue(XElement element)
        {
            if (element.Name.Namespace == V) return ParseValidator(element);
            switch (element.Name.LocalName)
            {
                case "value":
                    return element.Value;
                case "null":
                    return null;
                case "ref":
                    return new ObjectRef((string)element.Attribute("object") ?? (string)element.Attribute("local"));
                case "list":
                    ListValue list = new ListValue();
                    list.AddRange(element.Elements().Select(ParseValue));
                    return list;
                case "dictionary":
                    DictionaryValue dictionary = new DictionaryValue();
                    foreach (XElement entry in element.Elements())
                    {
                        object value = entry.Attribute("value") != null ? (string)entry.Attribute("value")
                            : entry.Attribute("value-ref") != null ? new ObjectRef((string)entry.Attribute("value-ref"))
                            : ParseValue(entry.Elements().First());
                        dictionary.Add(new KeyValuePair<string, object>((string)entry.Attribute("key"), value));
                    }
                    return dictionary;
                case "object":
                    return ParseDefinition(element);
                default:
                    throw new FormatException("Unknown element " + element.Name);
            }
        }

        private object ParseValidator(XElement element)
        {
            ObjectDefinition definition = new ObjectDefinition();
            switch (element.Name.LocalName)
            {
                case "ref":
                    return new ObjectRef((string)element.Attribute("name"));
                case "message":
                    definition.ObjectType = typeof(ErrorMessageAction);
                    definition.Properties.Add(new KeyValuePair<string, object>("Id", (string)element.Attribute("id")));
                    definition.Properties.Add(new KeyValuePair<string, object>("Providers", (string)element.Attribute("providers") ?? ""));
                    ListValue parameters = new ListValue();
                    parameters.AddRange(element.Elements(V + "param").Select(p => (string)p.Attribute("value")));
                    definition.Properties.Add(new KeyValuePair<string, object>("Parameters", parameters));
                    return definition;
                case "group": definition.ObjectType = typeof(ValidatorGroup); break;
                case "required": definition.ObjectType = typeof(RequiredValidator); break;
                case "regex": definition.ObjectType = typeof(RegularExpressionValidator); break;
                case "condition": definition.ObjectType = typeof(ConditionValidator); break;
                case "validator": definition.TypeName = (string)element.Attribute("type"); break;
                default: throw new FormatException("Unknown element " + element.Name);
            }
            definition.Id = (string)element.Attribute("id");
            if (element.Attribute("test") != null) definition.Properties.Add(new KeyValuePair<string, object>("Test", (string)element.Attribute("test")));
            if (element.Attribute("when") != null) definition.Properties.Add(new KeyValuePair<string, object>("When", (string)element.Attribute("when")));
            ListValue validators = new ListValue(), actions = new ListValue();
            foreach (XElement child in element.Elements())
            {
                if (child.Name == V + "property") definition.Properties.Add(new KeyValuePair<string, object>((string)child.Attribute("name"), ParseValueOf(child)));
                else if (child.Name == V + "message") actions.Add(ParseValidator(child));
                else validators.Add(ParseValidator(child));
            }
            if (validators.Count > 0) definition.Properties.Add(new KeyValuePair<string, object>("Validators", validators));
            if (actions.Count > 0) definition.Properties.Add(new KeyValuePair<string, object>("Actions", actions));
            return definition;
        }

        #endregion

        private class ObjectDefinition
        {
            public string Id;
            public string TypeName;
            public Type ObjectType;
            public bool? SingletonAttribute;
            public string InitMethod;
            public bool Abstract;
            public string Parent;
            public bool Inherited;
            public string FactoryObject;
            public string FactoryMethod;
            public readonly List<string> Aliases = new List<string>();
            public readonly List<object> ConstructorArgs = new List<object>();
            public readonly List<KeyValuePair<string, object>> Properties = new List<KeyValuePair<string, object>>();

            public bool Singleton
            {
                get { return SingletonAttribute ?? true; }
            }

            public Type GetObjectType()
            {
                return ObjectType ?? (ObjectType = ReflectionUtils.ResolveType(TypeName));
            }
        }

        private class ObjectRef
        {
            public ObjectRef(string name) { Name = name; }
            public readonly string Name;
        }

        private class ListValue : List<object> { }

        private class DictionaryValue : List<KeyValuePair<string, object>> { }
    }
}
