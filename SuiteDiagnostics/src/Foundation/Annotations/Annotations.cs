namespace Foundation.Annotations
{
	using System;
	using System.Diagnostics;

	/// <summary>
	/// Forces a reference to the assembly that declares the given type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true)]
	sealed class ForceAssemblyReferenceAttribute : Attribute
	{
		/// <summary>
		/// Unlike the attributes below, this one has no Conditional mark, so its usages stay in
		/// every build.
		/// </summary>
		readonly Type forcedType;

		/// <summary>
		/// Initializes a new instance of the <see cref="ForceAssemblyReferenceAttribute" /> class.
		/// </summary>
		/// <param name="forcedType">Type of the forced.</param>
		public ForceAssemblyReferenceAttribute(Type forcedType)
		{
			this.forcedType = forcedType;
			// Passing the type to an empty method gives the constructor a use of the forced type;
			// Dummy itself does nothing with it.
			Dummy(this.ForcedType);
		}

		/// <summary>
		/// Gets the type of the forced.
		/// </summary>
		/// <value>The type of the forced.</value>
		public Type ForcedType
		{
			get { return this.forcedType; }
		}

		/// <summary>
		/// Has no body; its only role is to take a type as an argument.
		/// </summary>
		internal static void Dummy(Type dummy)
		{
		}
	}

	/// <summary>
	/// Marks a method as an instance initializer.
	/// </summary>
	[Conditional("DEBUG")]
	[AttributeUsage(AttributeTargets.Method)]
	sealed class InstanceInitializerAttribute : Attribute
	{
	}

	/// <summary>
	/// Keeps the namespace of the given type imported.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
	[Conditional("DEBUG")]
	sealed class KeepNamespaceImportAttribute : Attribute
	{
		/// <summary>
		/// Because the class is marked Conditional("DEBUG"), usages are kept only where DEBUG is
		/// defined at the usage site, so this value is absent from other builds.
		/// </summary>
		readonly Type namespaceType;

		/// <summary>
		/// Initializes a new instance of the <see cref="KeepNamespaceImportAttribute" /> class.
		/// </summary>
		/// <param name="namespaceType">Type of the namespace.</param>
		public KeepNamespaceImportAttribute(Type namespaceType)
		{
			this.namespaceType = namespaceType;
		}

		/// <summary>
		/// Gets the type of the namespace.
		/// </summary>
		/// <value>The type of the namespace.</value>
		public Type NamespaceType
		{
			get { return this.namespaceType; }
		}
	}

	/// <summary>
	/// Marks a parameter as validated to be not null.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	sealed class ValidatedNotNullAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ValidatedNotNullAttribute" /> class.
		/// </summary>
		public ValidatedNotNullAttribute()
		{
		}
	}
}
