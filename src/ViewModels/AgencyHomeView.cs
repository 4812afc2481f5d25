/*
 * Carries the figures shown on an agency home page: three counts and a list of news summaries. The
 * setters are private, so all four values are fixed once by the constructor and cannot be changed
 * afterwards.
 */
using System.Collections.Generic;
using Eltatra.Models;

namespace Eltatra.ViewModels {
    public class AgencyHomeView : BaseViewModel {
        private int _NumberOfSubmittedReports;
        private int _NumberOfPendingRequests;
        private int _NumberOfPendingRepudiations;
        private List<SimpleNewsItemModel> _NewsItems;

        public virtual int NumberOfSubmittedReports {
            get { return _NumberOfSubmittedReports; }
            private set { _NumberOfSubmittedReports = value; }
        }

        public virtual int NumberOfPendingRequests {
            get { return _NumberOfPendingRequests; }
            private set { _NumberOfPendingRequests = value; }
        }

        public virtual int NumberOfPendingRepudiations {
            get { return _NumberOfPendingRepudiations; }
            private set { _NumberOfPendingRepudiations = value; }
        }

        public virtual List<SimpleNewsItemModel> NewsItems {
            get { return _NewsItems; }
            private set { _NewsItems = value; }
        }



        /// <summary>
        /// The news list reference is stored as passed, so later changes the caller makes to that
        /// list show through NewsItems. A null list is accepted and kept as null.
        /// </summary>
        public AgencyHomeView(int numberOfSubmittedReports, int numberOfPendingRequests, int numberOfPendingRepudiations, List<SimpleNewsItemModel> newsItems) {
            NumberOfSubmittedReports = numberOfSubmittedReports;
            NumberOfPendingRequests = numberOfPendingRequests;
            NumberOfPendingRepudiations = numberOfPendingRepudiations;
            NewsItems = newsItems;

        }

    }
}
