/*
 * Declares four marker attributes, none with behaviour beyond construction. Two carry the DEBUG
 * condition, so the compiler keeps their uses only in builds that define that symbol. Two store a
 * Type given to their constructor and expose it read-only. ValidatedNotNullAttribute applies to
 * parameters and holds no data.
 */
using System;
using System.Diagnostics;

namespace Foundation.Annotations
{
	/// <summary>
	/// AllowMultiple lets one class or struct carry several instances, each naming its own type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
	[Conditional("DEBUG")]
	internal sealed class KeepNamespaceImportAttribute : Attribute
	{
		private readonly Type _namespaceType;

		public KeepNamespaceImportAttribute(Type namespaceType)
		{
			j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.FDNFEPJLEIOMOMJJOJPJDGMKEKAJIFHHIHNN();
			_namespaceType = namespaceType;
		}

		public Type NamespaceType => _namespaceType;
	}
	[AttributeUsage(AttributeTargets.Method)]
	[Conditional("DEBUG")]
	internal sealed class InstanceInitializerAttribute : Attribute
	{
		public InstanceInitializerAttribute()
		{
			j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.FDNFEPJLEIOMOMJJOJPJDGMKEKAJIFHHIHNN();
		}
	}
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true)]
	internal sealed class ForceAssemblyReferenceAttribute : Attribute
	{
		private readonly Type _forcedType;

		public ForceAssemblyReferenceAttribute(Type forcedType)
		{
			j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.FDNFEPJLEIOMOMJJOJPJDGMKEKAJIFHHIHNN();
			_forcedType = forcedType;
			// cs has an empty body, so this call changes no state; it only passes the stored type
			// along.
			cs(ForcedType);
		}

		public Type ForcedType => _forcedType;

		/// <summary>
		/// Takes the type and does nothing with it; it is internal and static, so other code in the
		/// assembly can call it too.
		/// </summary>
		internal static void cs(Type dummy)
		{
		}
	}
	[AttributeUsage(AttributeTargets.Parameter)]
	internal sealed class ValidatedNotNullAttribute : Attribute
	{
		public ValidatedNotNullAttribute()
		{
			j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.FDNFEPJLEIOMOMJJOJPJDGMKEKAJIFHHIHNN();
		}
	}
}
