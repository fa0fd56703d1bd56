/*
 * Static entry points that wrap each kind of feature condition in a FeatureAvailability, ready to
 * be combined with &, | and !. The environment checks (64-bit OS, Windows version, elevation) are
 * read once, when the factory method runs. Their result is frozen into a ConstantFeatureCondition,
 * so a later change in the environment is not seen by that condition.
 */
using System;
using Foundation.Common.Security;
using Foundation.Sdk.Features.Toggling.Conditions;

namespace Foundation.Sdk.Features.Fluent
{
	public static class ConditionFactory
	{
		public static FeatureAvailability FeatureAvailable(FeatureKey featureKey)
		{
			return new FeatureAvailability(new InheritedFeatureCondition(featureKey));
		}

		public static FeatureAvailability QuirkIsTrue(string sectionName, string key)
		{
			return new FeatureAvailability(new QuirkFeatureCondition(sectionName, key));
		}

		/// <summary>
		/// Passes a null section name; QuirkFeatureCondition only requires the key to be non-empty.
		/// </summary>
		public static FeatureAvailability QuirkIsTrue(string key)
		{
			return new FeatureAvailability(new QuirkFeatureCondition(null, key));
		}

		public static FeatureAvailability RegistryKeyIsTrue(string registryKey, string name)
		{
			return new FeatureAvailability(new RegistryFeatureCondition(registryKey, name));
		}

		public static FeatureAvailability ChannelIs(string channel)
		{
			return new FeatureAvailability(new ChannelFeatureCondition(channel));
		}

		public static FeatureAvailability BrandIs(string brand)
		{
			return new FeatureAvailability(new BrandFeatureCondition(brand));
		}

		public static FeatureAvailability Never()
		{
			return new FeatureAvailability(new ConstantFeatureCondition(value: false));
		}

		public static FeatureAvailability Always()
		{
			return new FeatureAvailability(new ConstantFeatureCondition(value: true));
		}

		public static FeatureAvailability Is64BitOperatingSystem()
		{
			return new FeatureAvailability(new ConstantFeatureCondition(Environment.Is64BitOperatingSystem));
		}

		public static FeatureAvailability IsWin10OrGreater()
		{
			// Only the major version is compared, so any version whose major part is 10 or more
			// passes, whatever its minor or build number.
			return new FeatureAvailability(new ConstantFeatureCondition(Environment.OSVersion.Version.Major >= 10));
		}

		public static FeatureAvailability IsWinVersionEqualsOrGreater(int major, int minor, int build)
		{
			// Compares whole Version objects component by component. For example, major 10, minor
			// 0, build 17763 is met by an OS version of 10.0.19045, because the major and minor
			// parts tie and the build 19045 is larger.
			return new FeatureAvailability(new ConstantFeatureCondition(Environment.OSVersion.Version >= new Version(major, minor, build)));
		}

		public static FeatureAvailability IsElevated()
		{
			return new FeatureAvailability(new ConstantFeatureCondition(IdentityHelper.IsElevated));
		}
	}
}
