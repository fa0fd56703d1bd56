using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Foundation.Annotations;
using Foundation.Composition;
using NLog;

namespace Foundation.Sdk.Composition
{
	// NOTE: Because the referenced assemblies are loaded via ReflectionOnlyLoadFrom, the assembly resolve event will not
	// be fired if the path of the referenced assemblies is not in the codebase. The workaround is simple and robust:
	// during registration we subscribe to the ReflectionOnlyAssemblyResolve event, and afterwards we unsubscribe from the event so that we return to a known state.
	internal sealed class ReflectionCompositionComponent : ICompositionComponent
	{
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
		private readonly string _assemblySearchPattern;
		private readonly string _partName;

		/// <summary>
		/// The pattern must end in ".dll", for example "*.Plugins.dll"; only the program's own
		/// directory is searched, not subfolders.
		/// </summary>
		public ReflectionCompositionComponent(string assemblySearchPattern, string partName)
		{
			Check.NotEmpty(assemblySearchPattern, nameof(assemblySearchPattern));
			Check.NotEmpty(partName, nameof(partName));
			Check.Condition(() => assemblySearchPattern.EndsWith(".dll", StringComparison.OrdinalIgnoreCase), nameof(assemblySearchPattern), $"{nameof(assemblySearchPattern)} must have the format: *.dll");

			_assemblySearchPattern = assemblySearchPattern;
			_partName = partName;
		}

		public void Register(ICompositionRegistrar registrar)
		{
			Check.NotNull(registrar, nameof(registrar));
			// Subscribed only for the duration of discovery and always removed in the finally
			// block.
			AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += OnReflectionOnlyAssemblyResolve;

			try
			{
				// The attribute and interface types are taken from the reflection-only context,
				// because types from that context only compare equal to types loaded there.
				var extensionModuleAttributeType = Assembly.ReflectionOnlyLoad(typeof(ExtensionModuleAttribute).Assembly.FullName).GetType(typeof(ExtensionModuleAttribute).FullName);
				var compositionComponentType = Assembly.ReflectionOnlyLoad(typeof(ICompositionComponent).Assembly.FullName).GetType(typeof(ICompositionComponent).FullName);

				foreach (var file in Directory.EnumerateFiles(Path.GetDirectoryName(new Uri(GetType().Assembly.CodeBase).LocalPath), _assemblySearchPattern, SearchOption.TopDirectoryOnly))
				{
					Logger.Trace(CultureInfo.InvariantCulture, "Enumerating: '{0}'", file);

					var exportedTypes = GetExportedTypes(Assembly.ReflectionOnlyLoadFrom(file))
						.Where(type => IsAssignableFrom(compositionComponentType, type))

							// Using LINQ and Expression trees would be nicer, but I get a lot of "type may not loaded" error messages
							// when the type is loaded reflectively. A simple enough workaround it to resolve the attribute-type first
							.Where(type => type.GetCustomAttributesData().Any(attributeData => attributeData.AttributeType == extensionModuleAttributeType && _partName.Equals(attributeData.ConstructorArguments[0].Value)));

					foreach (var type in exportedTypes)
					{
						Logger.Trace(CultureInfo.InvariantCulture, "Found a type '{0}' in assembly '{1}' exposing part '{2}', resolving the runtime type now", type.Name, file, _partName);

						// A matching type without a public parameterless constructor stops
						// discovery entirely, including remaining files; parts already registered
						// stay registered.
						if (type.GetConstructor(Type.EmptyTypes) == null)
						{
							Logger.Warn(CultureInfo.InvariantCulture, "Trying to load a part '{0}' wot does not resolve to a type with an default constructor. No further parts will be loaded!", type.FullName);
							return;
						}

						// The reflection-only type cannot be instantiated, so the same assembly is
						// loaded into the execution context to get a creatable type.
						var resolvedType = Assembly.Load(type.Assembly.GetName()).GetType(type.FullName);
						var instance = (ICompositionComponent)Activator.CreateInstance(resolvedType);
						instance.Register(registrar);
					}
				}
			}
			finally
			{
				AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= OnReflectionOnlyAssemblyResolve;
			}
		}

		/// <summary>
		/// The assembly's exported types. Where some of them cannot be loaded because their
		/// signatures name an assembly the runtime lacks (WPF's, under Mono), the others.
		/// </summary>
		private static IEnumerable<Type> GetExportedTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetExportedTypes();
			}
			catch (ReflectionTypeLoadException exception)
			{
				Logger.Debug(CultureInfo.InvariantCulture, "Some types of '{0}' could not be loaded: {1}", assembly.FullName, exception.LoaderExceptions.FirstOrDefault()?.Message);
				return exception.Types.Where(type => type != null);
			}
		}

		/// <summary>
		/// A type whose base cannot be loaded (it names an assembly the runtime lacks) is no
		/// component.
		/// </summary>
		private static bool IsAssignableFrom(Type baseType, Type type)
		{
			try
			{
				return baseType.IsAssignableFrom(type);
			}
			catch (Exception exception) when (exception is TypeLoadException || exception is FileNotFoundException)
			{
				return false;
			}
		}

		/// <summary>
		/// Resolves dependencies of reflection-only assemblies by name; a failure here throws out
		/// of Register.
		/// </summary>
		internal static Assembly OnReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
		{
			return Assembly.ReflectionOnlyLoad(args.Name);
		}
	}
}
