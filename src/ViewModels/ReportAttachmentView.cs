/*
 * Reuses the release point view unchanged: report, list and master-records flag.
 */
using Eltatra.Models;

namespace Eltatra.ViewModels {
    public class ReportAttachmentView : ReleasePointView {
    }
}
