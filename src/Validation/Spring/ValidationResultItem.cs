/*
 * Holds one validation message with a section string and a mapped flag, each kept in a private
 * field behind a plain get/set property, and renders itself as text through a reflection helper.
 */
using Eltatra.Validation;
using log4net;
using Eltatra.Utility;

namespace Eltatra.Validation.Spring
{
    public class ValidationResultItem
    {
        internal static ILog Log;

        private string section;
        private string message;
        private bool mapped;

        /// <summary>
        /// Returns the section in the UI.
        /// </summary>
        /// <value>
        /// The messages' section.
        /// </value>
        public string Section
        {
            get { return this.section; }
            set { this.section = value; }
        }

        /// <summary>
        /// Returns the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get { return this.message; }
            set { this.message = value; }
        }

        /// <summary>
        /// No code here sets this flag, so it stays false until a caller assigns it.
        /// </summary>
        public bool Mapped
        {
            get { return this.mapped; }
            set { this.mapped = value; }
        }

        public ValidationResultItem()
            : base()
        {
            // Log is static, so each construction replaces the one logger shared by all instances
            // with one for the runtime type being built.
            ValidationResultItem.Log = LogManager.GetLogger(this.GetType());
        }

        public override string ToString()
        {
            return ReflectionUtility.GetPublicPropertiesString(this);
        }
    }
}
