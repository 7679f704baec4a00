/*
 * Wraps an instance of a type found at run time (_type) and reaches its public instance members,
 * inherited ones too, by name. Exceptions thrown inside them pass through unwrapped.
 */
using System;
using System.Reflection;

namespace CrossPromoSDK.Reflection {
	public class ReflectedClass<T> where T : class {
		const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance;

		protected Type _type;
		protected T _instance;

		protected void Instantiate(Type[] argTypes, object[] args) {
			if (_type == null) {
				throw new TypeLoadException("type to instantiate was not found");
			}

			var ctor = _type.GetConstructor(argTypes)
				?? throw new MissingMethodException(_type.FullName, ".ctor");
			_instance = (T)ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		protected object ReflectionCall(string name, params object[] args) {
			var method = _type.GetMethod(name, Members) ?? throw new MissingMethodException(_type.FullName, name);
			return method.Invoke(_instance, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		protected object ReflectionGetProp(string name) {
			return Property(name).GetValue(_instance);
		}

		protected void ReflectionSetProp(string name, object value) {
			Property(name).SetValue(_instance, value);
		}

		PropertyInfo Property(string name) {
			return _type.GetProperty(name, Members) ?? throw new MissingMemberException(_type.FullName, name);
		}
	}
}
