/*
 * Extends ValidationResultItem with a message id and argument expressions.
 */
using Spring.Expressions;

namespace Eltatra.Validation.Spring
{
	public class ReportLineItem : ValidationResultItem
	{

		public string MessageId {
			get;
			set;
		}
		public IExpression[] Args {
			get;
			set;
		}

	}
}
