/*
 * Fills the public fields of a type in this assembly's manifest module with delegates built from
 * methods resolved by metadata token.
 */
using System.Reflection;
using j3AmrhgkCleVTGdEwA;

namespace rTtVXgHRgBSsFavshV;

internal class DelegateFieldResolver
{
	internal delegate void ObjectCallback(object o);

	internal static Module module;

	static DelegateFieldResolver()
	{
		TKW1L3mlUyvXmg29jA.BHFHGJKKHMOPEFEGOJPLKNMNNFBEBMLDHOKG();
		module = typeof(DelegateFieldResolver).Assembly.ManifestModule;
	}

	public DelegateFieldResolver()
	{
		TKW1L3mlUyvXmg29jA.BHFHGJKKHMOPEFEGOJPLKNMNNFBEBMLDHOKG();
	}

	internal static void ResolveDelegateFields(int typemdt)
	{
		// typemdt plus a fixed constant forms the type token; each field's token plus another
		// constant forms the token of its method.
		Type type = module.ResolveType(33554432 + typemdt);
		FieldInfo[] fields = type.GetFields();
		foreach (FieldInfo fieldInfo in fields)
		{
			var methodInfo = (MethodInfo)module.ResolveMethod(fieldInfo.MetadataToken + 100663296);
			// SetValue with a null target needs each field to be static, and CreateDelegate uses
			// the resolved type itself as the delegate type.
			fieldInfo.SetValue(null, Delegate.CreateDelegate(type, methodInfo));
		}
	}
}
