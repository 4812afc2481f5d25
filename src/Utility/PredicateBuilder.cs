using System;
using System.Linq.Expressions;

namespace Eltatra.Utility
{
	/// <summary>
	/// Builds a predicate step by step: start from False and OR conditions onto it. The result is a
	/// single lambda over one parameter, so query providers can translate it.
	/// </summary>
	public static class PredicateBuilder
	{
		public static Expression<Func<T, bool>> False<T>()
		{
			return f => false;
		}

		public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
		{
			var body2 = new ParameterReplacer(expr2.Parameters[0], expr1.Parameters[0]).Visit(expr2.Body);
			return Expression.Lambda<Func<T, bool>>(Expression.OrElse(expr1.Body, body2), expr1.Parameters);
		}

		/// <summary>
		/// Puts one parameter in place of another in an expression.
		/// </summary>
		private class ParameterReplacer : ExpressionVisitor
		{
			private readonly ParameterExpression from;
			private readonly ParameterExpression to;

			public ParameterReplacer(ParameterExpression from, ParameterExpression to)
			{
				this.from = from;
				this.to = to;
			}

			protected override Expression VisitParameter(ParameterExpression node)
			{
				return node == from ? to : base.VisitParameter(node);
			}
		}
	}
}
