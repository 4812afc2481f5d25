namespace Eltatra.ViewModels
{
    /// <summary>
    /// Detail view of one entity of type T, with the report, facility and custom fields of ItemViewBase.
    /// </summary>
    public abstract class ItemView<T> : ItemViewBase
    {
        private T item;
        public virtual T Item { get { return item; } set { item = value; } }
    }
}
