using System.Collections.Generic;

namespace Eltatra.ViewModels
{
    /// <summary>
    /// A list page or JSON list: the items, and an error flag with its message.
    /// </summary>
    public class ListView<T> : BaseViewModel
    {
        private List<T> list = new List<T>();
        public List<T> List { get { return list; } set { list = value; } }

        /// <summary>
        /// Number of items in List.
        /// </summary>
        public int Count { get { return list == null ? 0 : list.Count; } }

        public bool HasError { get; set; }

        public string Message { get; set; }
    }
}
