using System;
using System.Linq;

namespace CrossPromoSDK.Reflection {
	public static class ReflectionUtil {
		/// <summary>The loaded type whose full name is name (a global type: its bare name), or null.</summary>
		public static Type FindType(string name) {
			return Type.GetType(name)
				?? AppDomain.CurrentDomain.GetAssemblies()
					.Select(assembly => assembly.GetType(name))
					.FirstOrDefault(type => type != null);
		}
	}
}
