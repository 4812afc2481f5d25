/*
 * Repeats its SubElements once for each item of a collection. It reads the property named by
 * Select from the context, and when the value is enumerable it wraps each item in its own
 * ObjectWrapper and runs every sub-writer against it in order.
 */
using System.Collections;
using iTextSharp.text;
using Spring.Objects;
using log4net;

namespace Eltatra.Pdf
{
    public class RepeaterWriter : ElementWriter
    {
        public override void Write(Document pdf, ObjectWrapper context)
        {
            LOG.Debug("Init Write");

            this.BeforeWrite(pdf, context);

            object obj = null;
            try
            {
                obj = context.GetPropertyValue(Select);
            }
            catch (System.Exception e)
            {
                LOG.Debug(string.Format("Error getting accessing {0} : {1}", Select, e.Message));
            }
            // A failed lookup leaves obj null and is only logged, so, like a non-enumerable value,
            // it writes nothing and raises no exception.
            if (obj is IEnumerable)
            {
                foreach (var o in obj as IEnumerable)
                {
                    LOG.DebugFormat("Validating: {0}", o);
                    var itemContext = new ObjectWrapper(o);
                    foreach (var ew in SubElements)
                    {
                        ew.Write(pdf, itemContext);
                    }
                }
            }
        }

        public override IElement GetElement(IElement element, ObjectWrapper context)
        {
            // Produces no element of its own; all output comes from the sub-writers in Write.
            return null;
        }
    }
}
