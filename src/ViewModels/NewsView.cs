/*
 * Pairs one full news item with a list of earlier news summaries for display. Both are plain
 * settable properties with no default, so either may be null.
 */
using System.Collections.Generic;
using Eltatra.Models;

namespace Eltatra.ViewModels {
    public class NewsView : BaseViewModel {
        private NewsItemModel _NewsItem;
        private IList<SimpleNewsItemModel> _HistoryNewsItems;

        public virtual NewsItemModel NewsItem {
            get { return _NewsItem; }
            set { _NewsItem = value; }
        }

        public virtual IList<SimpleNewsItemModel> HistoryNewsItems {
            get { return _HistoryNewsItems; }
            set { _HistoryNewsItems = value; }
        }
    }
}
