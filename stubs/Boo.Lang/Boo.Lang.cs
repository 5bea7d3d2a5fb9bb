// Stand-in for the Boo and UnityScript runtime libraries that code converted from UnityScript
// calls (not served by any package registry): written from the game's calls.
using System;
using System.Linq;
using System.Reflection;

namespace Boo.Lang
{
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
	public sealed class ExtensionAttribute : Attribute { }
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		// The value as the asked type: as it is, by a conversion operator, or by IConvertible.
		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			foreach (var owner in new[] { value.GetType(), toType })
				foreach (var m in owner.GetMethods(BindingFlags.Public | BindingFlags.Static))
					if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == toType
						&& m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
						return m.Invoke(null, new[] { value });
			if (value is IConvertible) return Convert.ChangeType(value, toType);
			throw new InvalidCastException("Cannot coerce " + value.GetType() + " to " + toType);
		}

		// A negative index counts from the end of the array.
		public static int NormalizeArrayIndex(Array array, int index) => index < 0 ? index + array.Length : index;

		public static void SetProperty(object target, string name, object value)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
			var type = target.GetType();
			var property = type.GetProperty(name, flags);
			if (property != null && property.CanWrite) { property.SetValue(target, Coerce(value, property.PropertyType)); return; }
			var field = type.GetField(name, flags);
			if (field == null) throw new MissingMemberException(type.FullName, name);
			field.SetValue(target, Coerce(value, field.FieldType));
		}
	}
}

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		// Calls the static method of that name whose parameters fit the arguments' runtime types.
		public static object Invoke(object target, string name, object[] args, Type scriptBaseType)
		{
			var type = target as Type ?? target.GetType();
			var method = type.GetMethods(BindingFlags.Public | BindingFlags.Static | (target is Type ? 0 : BindingFlags.Instance))
				.Where(m => m.Name == name)
				.FirstOrDefault(m =>
				{
					var ps = m.GetParameters();
					return ps.Length == args.Length && ps.Select((p, i) => args[i] == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok);
				});
			if (method == null) throw new MissingMethodException(type.FullName, name);
			return method.Invoke(target is Type ? null : target, args);
		}
	}
}
