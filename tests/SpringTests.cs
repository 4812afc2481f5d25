/*
 * Exercises the Spring.NET container against small sample types, loading XML definitions from a
 * Spring folder beside the test binaries. Sample and its subclass SampleView hold the properties
 * that object definitions fill in and validators check. SampleFactory supplies objects through the
 * IFactoryObject path. One fact expects the "validator" object to report the same failures both
 * into a ModelStateDictionary and as an error list. The other checks injected values, collections,
 * references, the init method and factory output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using Eltatra.Validation.Spring;
using Spring.Context;
using Spring.Context.Support;
using Spring.Objects.Factory;
using Xunit;

namespace Eltatra.Tests
{
    public enum SampleKind { Short, Full }

    public class Sample : IValidationContextProvider
    {
        public string Name { get; set; }
        public SampleKind Kind { get; set; }
        public decimal Amount { get; set; }
        public DateTime? Due { get; set; }
        public IList<object> Items { get; set; } = new List<object>();
        public IDictionary<string, int> Limits { get; set; }
        public IMessageSource Source { get; set; }
        public Sample Child { get; set; }
        /// <summary>
        /// Only the private Init raises this. Nothing in this code calls Init, so a count of 1
        /// shows the container invoked it once.
        /// </summary>
        public int InitCount { get; private set; }
        public string ValidationContxt { get; set; }
        /// <summary>
        /// The parent context given here becomes ValidationContxt, which the test expects after " ~
        /// " in each message.
        /// </summary>
        public void SetContext(string parentContext) { ValidationContxt = parentContext; }
        private void Init() { InitCount++; }
    }

    public class SampleView : Sample { }

    /// <summary>
    /// Always builds a fresh SampleView named "made" and reports itself as a singleton.
    /// </summary>
    public class SampleFactory : IFactoryObject
    {
        public object GetObject() { return new SampleView { Name = "made" }; }
        public Type ObjectType { get { return typeof(SampleView); } }
        public bool IsSingleton { get { return true; } }
    }

    public class SpringTests
    {
        /// <summary>
        /// Paths resolve against the application base directory, so the XML files must be copied to
        /// the build output.
        /// </summary>
        private static string Data(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Spring", name); }

        [Fact]
        public void ValidatorGroupReportsErrorsThroughObjectValidator()
        {
            var context = new XmlApplicationContext(Data("validation.xml"));
            var validator = (ObjectValidator)context.GetObject("validator");
            var bad = new SampleView { Kind = SampleKind.Full, Amount = 1234.5m, ValidationContxt = "Row 1" };
            // The item is a dictionary whose "rate" is null; the test expects this to fail under
            // the key "Items[0].Rate".
            bad.Items.Add(new Dictionary<string, string> { { "rate", null } });

            var state = new ModelStateDictionary();
            Assert.False(validator.Validate(bad, state));
            // Keys must arrive in this order. Amount 1234.5 has four integer digits, more than the
            // three allowed. Due is empty while Kind is Full.
            Assert.Equal(new[] { "Item.Name", "Item.Amount", "Items[0].Rate", "Due" }, state.Keys.ToArray());
            var errors = validator.Validate(bad);
            Assert.Equal("Name is required ~ Row 1", errors[0].Message);
            Assert.Equal("At most 3.2 digits ~ Row 1", errors[1].Message);
            Assert.Equal("Items[0].Rate", errors[2].MessageProvider);

            // 123.45 fits three integer and two fraction digits. Kind Short is expected to need no
            // Due.
            var good = new SampleView { Kind = SampleKind.Short, Name = "n", Amount = 123.45m };
            // A non-numeric "abc" rate passes, so only a missing rate is expected to fail.
            good.Items.Add(new Dictionary<string, string> { { "rate", "abc" } });
            Assert.True(validator.Validate(good, new ModelStateDictionary()));
            // A plain Sample, not a SampleView, is expected to produce no errors.
            Assert.Empty(validator.Validate(new Sample()));
        }

        [Fact]
        public void ObjectDefinitionsBuildObjectsWithPropertiesAndInitMethod()
        {
            IApplicationContext context = new XmlApplicationContext("file://" + Data("objects.xml"));
            Assert.Equal(new TimeSpan(1, 30, 0), context.GetObject("lokupCacheDuration"));

            var first = (Sample)context.GetObject("public");
            var second = (Sample)context.GetObject("HOME");
            Assert.NotSame(first, second);
            Assert.Equal(1, first.InitCount);
            Assert.Equal(SampleKind.Full, first.Kind);
            Assert.Equal("public", first.Name);
            Assert.Same(context.GetObject("messages"), first.Source);
            Assert.Equal("A 7", context.GetObject("greeting"));
            Assert.Equal(new object[] { "x", new TimeSpan(1, 30, 0) }, first.Items);
            Assert.Equal(5, first.Limits["max"]);
            Assert.Equal("inner", first.Child.Name);

            Assert.Equal("made", ((Sample)context.GetObject("factory")).Name);
            // Only "Public" and "factory" are expected in this list, in this order, although
            // "public" and "HOME" also yield Sample objects.
            Assert.Equal(new[] { "Public", "factory" }, context.GetObjectNamesForType(typeof(Sample)));
            Assert.Equal(6, context.ObjectDefinitionCount);
        }
    }
}
