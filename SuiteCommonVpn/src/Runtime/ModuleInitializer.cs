/*
 * Caches the assembly's manifest module in the static constructor, and BindDelegateFields uses it
 * to resolve a type and methods by metadata token. Each public field of that type is filled with a
 * delegate of the same type.
 */
using System;
using System.Reflection;

namespace Suite.Common.Vpn.Runtime;

internal class ModuleInitializer
{
	internal static Module ManifestModule;

	internal static void BindDelegateFields(int typemdt)
	{
		Type type = ManifestModule.ResolveType(0x2000000 + typemdt);
		FieldInfo[] fields = type.GetFields();
		foreach (FieldInfo fieldInfo in fields)
		{
			MethodInfo method = (MethodInfo)ManifestModule.ResolveMethod(fieldInfo.MetadataToken + 0x6000000);
			// SetValue receives a null target, so each field must be static.
			fieldInfo.SetValue(null, Delegate.CreateDelegate(type, method));
		}
	}

	public ModuleInitializer()
	{
        j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.IGCLGKHFNNINMCANEJGFIANIFJLHOOEJEMOJ();
	}

	static ModuleInitializer()
	{
        j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.IGCLGKHFNNINMCANEJGFIANIFJLHOOEJEMOJ();
		ManifestModule = typeof(ModuleInitializer).Assembly.ManifestModule;
	}

	internal delegate void ObjectHandler(object o);
}
