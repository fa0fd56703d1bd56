/*
 * Declares the shared contracts used across the suite: enums for distribution channel, identity,
 * partner, cleaner and device states, plus provider interfaces for environment, platform info,
 * URLs and browser launching. No implementations appear here, so the behaviour behind each member
 * lives in the classes that implement these interfaces. Two change-notification events let
 * consumers react when the environment or partner switches, instead of polling the matching
 * properties.
 */
using Foundation.Common; 
using Suite.Common.Account; 
using Suite.Common.EnvironmentInfo; 
using Suite.Common.Web; 
using System; 
using System.Net.Http; 
using Suite.Common.AuraPlatform.Events; 
using Suite.Common.Browser; 
using Suite.Common.ServiceDiscovery.AuraPlatform; 
using System.Threading.Tasks;


namespace Suite.Common
{
   /// <summary>
   /// Unknown is 0, so default(SuiteDistributionChannel) and any unset field of this type read as
   /// Unknown rather than Default.
   /// </summary>
   public enum SuiteDistributionChannel
   {
      Unknown = 0,
      Default = 1,
      /// <summary>
      /// Default and EvteTec share the value 1, so they compare equal, and converting either one to
      /// a string may give either name. Don't switch on both, because duplicate case labels won't
      /// compile.
      /// </summary>
      EvteTec = 1,
      Halo = 2
   }
   
   public interface IDistributionChannelInfo
   {
     
      Suite.Common.SuiteDistributionChannel DistributionChannel
      {
         get;
      }
   }

   
   public interface ISuiteEnvironmentProvider
   {
     
      /// <summary>
      /// Raised with plain EventArgs, so handlers learn nothing from the arguments and must read
      /// Environment again to get the new value.
      /// </summary>
      event System.EventHandler EnvironmentChanged;
      Suite.Common.SuiteEnvironment Environment
      {
         get;
      }
   }


}
namespace Suite.Common.Account
{
   
   /// <summary>
   /// Open and Active are both 0, so default(IdentityState) is Open; Activate is 1 and NotEnrolled
   /// is 2.
   /// </summary>
   public enum IdentityState
   {
      Open,
      Activate,
      /// <summary>
      /// Not known yet: neither the link is opened nor activation offered.
      /// </summary>
      NotEnrolled,
      /// <summary>
      /// The client's name for Open: protection is active and the link is opened.
      /// </summary>
      Active = Open
   }

   
   public enum SuitePartner
   {
      None,
      Lumen
   }

   
   /// <summary>
   /// Inactive is 0, so an unset value reads as Inactive; Install sits between Inactive and Active.
   /// </summary>
   public enum TotalCleanerState
   {
      Inactive,
      Install,
      Active
   }

   
   public static class WellKnownEntitlements
   {
      
      /// <summary>
      /// Declared const, so the value is compiled into callers and can serve as a switch case
      /// label.
      /// </summary>
      public const string FamilyPlanEntitlement = "itps:is_family";
   }
 
   public interface IPartnerInfoService
   {
     
      /// <summary>
      /// Unlike EnvironmentChanged, this event hands the new partner to handlers inside
      /// ValueEventArgs.
      /// </summary>
      event System.EventHandler<Foundation.Common.ValueEventArgs<Suite.Common.Account.SuitePartner>> PartnerChanged;
     
      Suite.Common.Account.SuitePartner Partner
      {
         get;
      }
   }


}
namespace Suite.Common.AuraPlatform.Events
{
   
   public interface IPlatformEventRecordStoragePathProvider
   {
     
      string FilePath
      {
         get;
      }
   }


}
namespace Suite.Common.EnvironmentInfo
{

   public enum DeviceType
   {
      Unknown,
      Desktop,
      Laptop
   }

   public interface IEnvironmentInfoProvider
   {
     
      System.String OsVersion
      {
         get;
      }

     
      System.String Os
      {
         get;
      }
      
      System.String MachineName
      {
         get;
      }

      
      Suite.Common.EnvironmentInfo.DeviceType DeviceType
      {
         get;
      }

      System.PlatformID Platform
      {
         get;
      }

      System.OperatingSystem OperatingSystem
      {
         get;
      }
   }


}
namespace Suite.Common.Browser
{
   
   public interface IBrowserService
   {
      /// <summary>
      /// Returns nothing, so callers cannot tell from this call whether a browser actually opened.
      /// </summary>
      void OpenUrl(System.Uri url);
   }

   
   public interface IExternalUrlsSource
   {
     
      System.Uri GetCreateAccountKlUrl();
    
      System.Uri GetCreateAccountUrl();
    
      System.Uri GetPrivacyPolicyUrl();
    
      System.Uri GetTermsOfServiceUrl();
    
      System.Uri GetAccountManagementUrl();
    
      System.Uri GetAccountDevicesManagementUrl();
    
      System.Uri GetForgotPasswordUrl();
    
      System.Uri GetSupportFaqUrl();
    
      System.Uri GetResubscribeUrl();
    
      /// <summary>
      /// The only getter that takes an argument, so the returned address depends on the threat name
      /// passed in.
      /// </summary>
      System.Uri GetThreatInformationUrl(string threatName);
    
      System.Uri GetUpgradePlanUrl();
    
      System.Uri GetAccountMembersUrl();
    
      System.Uri GetFamilyUrl();
    
      System.Uri GetContactSupportUrl();
    
      System.Uri GetHelpCenterUrl();
    
      System.Uri GetTotalCleanerUrl();
    
      System.Uri GetTotalCleanerHelpUrl();
   }


}
namespace Suite.Common.ServiceDiscovery.AuraPlatform
{
   /// <summary>
   /// Determines available Aura Platform API and returns proper url
   /// </summary>
   public interface IAuraPlatformResolver
   {
     
      /// <summary>
      /// Asynchronous, so callers must await the task before reading the platform info for the
      /// current configuration.
      /// </summary>
      Task<AuraPlatformInfo> GetAuraPlatformForCurrentConfigAsync();
   }


}
