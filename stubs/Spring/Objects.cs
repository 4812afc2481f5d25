// Replaces part of Spring.NET (Spring.Objects, Spring.Objects.Factory): the object wrapper that reads
// property paths, and the factory objects that the context asks for their product.
using System;
using Spring.Expressions;

namespace Spring.Objects
{
    /// <summary>
    /// Wraps an object to read values by property path ("Report.Facility.Name", "Items[0].Id").
    /// </summary>
    public class ObjectWrapper
    {
        public ObjectWrapper(object instance)
        {
            WrappedInstance = instance;
        }

        public object WrappedInstance { get; private set; }

        public object GetPropertyValue(string propertyPath)
        {
            return Expression.Parse(propertyPath).GetValue(WrappedInstance);
        }
    }
}

namespace Spring.Objects.Factory
{
    /// <summary>
    /// An object of the context that hands out another object (its product) in its place.
    /// </summary>
    public interface IFactoryObject
    {
        object GetObject();

        Type ObjectType { get; }

        bool IsSingleton { get; }
    }
}
