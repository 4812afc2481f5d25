/*
 * Builds one object of the given type per NHibernate result row, setting each tuple value on the
 * property named at the same position; the result list passes through unchanged.
 */
using NHibernate.Transform;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Eltatra.Utility {
	public class TupleToPropertyResultTransformer : IResultTransformer {

		Type result;
		PropertyInfo[] properties;

		public TupleToPropertyResultTransformer(Type result, params string[] names) {
			this.result = result;
			var props = new List<PropertyInfo>();
			foreach( var name in names ) {
				props.Add(result.GetProperty(name));
			}

			this.properties = props.ToArray();
		}

		public object TransformTuple(object[] tuple, string[] aliases) {
			var res = Activator.CreateInstance(result);
			for( int i = 0; i < tuple.Length; i++ ) {
				// Aliases are ignored; names must follow the projection's column order.
				properties[i].SetValue(res, tuple[i], null);
			}

			return res;
		}

		public IList TransformList(IList collection) {
			return collection;
		}
	}
}
