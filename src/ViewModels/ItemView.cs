using Eltatra.Models;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// Detail view of one entity of type T, with the report, facility and custom fields of ItemViewBase.
    /// </summary>
    public abstract class ItemView<T> : ItemViewBase
    {
        private T item;
        public virtual T Item { get { return item; } set { item = value; } }

        /// <summary>
        /// The item's context (its own label under the parent's) becomes the view's, as for a release point.
        /// </summary>
        public override void SetContext(string parentContext)
        {
            base.SetContext(parentContext);
            BaseModel model = Item as BaseModel;
            if (model != null)
            {
                model.SetContext(parentContext);
                ValidationContxt = model.ValidationContxt;
            }
        }
    }
}
