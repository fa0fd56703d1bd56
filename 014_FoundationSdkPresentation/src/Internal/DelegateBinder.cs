/*
 * Fills the fields of a type, located by a token offset inside this assembly's manifest module,
 * with delegates bound to methods resolved from each field's own metadata token plus a fixed
 * offset.
 */
using System;
using System.Reflection;
using j3AmrhgkCleVTGdEwA;

namespace Foundation.Sdk.Presentation.Internal
{
	internal class DelegateBinder
	{
		/// <summary>
		/// Resolved once in the static constructor and shared by every BindDelegateFields call.
		/// </summary>
		internal static Module manifestModule;

		static DelegateBinder()
		{
			TKW1L3mlUyvXmg29jA.BNPNLDAHNMNOMPPHMEEEABLHPEBGICJCINPC();
			manifestModule = typeof(DelegateBinder).Assembly.ManifestModule;
		}

		public DelegateBinder()
		{
			TKW1L3mlUyvXmg29jA.BNPNLDAHNMNOMPPHMEEEABLHPEBGICJCINPC();
		}

		internal static void BindDelegateFields(int typeToken)
		{
			Type type = manifestModule.ResolveType((33554432 + typeToken));
			foreach (FieldInfo fieldInfo in type.GetFields())
			{
				MethodInfo method = (MethodInfo)manifestModule.ResolveMethod((fieldInfo.MetadataToken + 100663296));
				fieldInfo.SetValue(null, (MulticastDelegate)Delegate.CreateDelegate(type, method));
			}
		}

		internal delegate void ObjectHandler(object o);
	}
}
