/*
 * Provides BaseData persistence for SubmissionCor with no queries of its own.
 */
using Eltatra.Models;

namespace Eltatra.Data
{
    public class SubmissionCorData : BaseData<SubmissionCor>
    {
    }
}
