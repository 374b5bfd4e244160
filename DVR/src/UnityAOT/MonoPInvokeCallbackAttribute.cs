using System;

namespace UnityAOT
{
	/// <summary>
	/// Marks a static method that native code calls back through a delegate of the given type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type)
		{
		}
	}

}
