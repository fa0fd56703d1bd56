/*
 * Holds fixed sets of web links as Uri objects, grouped into nested static classes that each cover
 * one set of destinations. Each nested class keeps its links in private readonly fields that only
 * its static constructor assigns, and exposes them through get-only properties. The runtime runs
 * that constructor once, on the first use of any member of that nested class, so reading one set
 * does not build the others. Each constructor first calls
 * TKW1L3mlUyvXmg29jA.MKNCJFDFFIBIHBPCFCJAPINGJMFPIAHECGJK, then builds every Uri from what
 * z2jc63fLkugS1X8Q9N.tE1kD1vbB returns for a constant int argument.
 */
using j3AmrhgkCleVTGdEwA;
using SG9KiyIbtdgGDf12qr;
using System;
namespace Suite.Common
{
  /// <summary>
  /// Has no members or state of its own and only scopes the nested link classes, which callers
  /// reach as ExternalLinks.EvteTec, ExternalLinks.DalroRex and so on.
  /// </summary>
  internal static class ExternalLinks
  {
    /// <summary>
    /// Carries the widest set, 17 links; CreateAccountKl, ContactSupport, HelpCenter, TotalCleaner
    /// and TotalCleanerHelp appear in no other nested class here.
    /// </summary>
    internal static class EvteTec
    {
      /// <summary>
      /// These stay null only until the static constructor finishes. Because they are readonly, no
      /// code outside that constructor can reassign them, so every caller sees the same instances.
      /// </summary>
      private static readonly Uri createAccountKl;
      private static readonly Uri createAccount;
      private static readonly Uri privacyPolicy;
      private static readonly Uri termsOfService;
      private static readonly Uri accountManagement;
      private static readonly Uri accountMembers;
      private static readonly Uri family;
      private static readonly Uri accountDevicesManagement;
      private static readonly Uri forgotPassword;
      private static readonly Uri supportFaq;
      private static readonly Uri contactSupport;
      private static readonly Uri helpCenter;
      private static readonly Uri resubscribe;
      private static readonly Uri threatInformation;
      private static readonly Uri upgradePlan;
      private static readonly Uri totalCleaner;
      private static readonly Uri totalCleanerHelp;

      /// <summary>
      /// Each getter hands out the one shared Uri; since Uri is immutable, no caller can alter the
      /// link another caller receives. The first read of any property in this class triggers the
      /// static constructor.
      /// </summary>
      public static Uri CreateAccountKl
      {
        get
        {
          return EvteTec.createAccountKl;
        }
      }

      public static Uri CreateAccount
      {
        get
        {
          return EvteTec.createAccount;
        }
      }

      public static Uri PrivacyPolicy
      {
        get
        {
          return EvteTec.privacyPolicy;
        }
      }

      public static Uri TermsOfService
      {
        get
        {
          return EvteTec.termsOfService;
        }
      }

      public static Uri AccountManagement
      {
        get
        {
          return EvteTec.accountManagement;
        }
      }

      public static Uri AccountMembers
      {
        get
        {
          return EvteTec.accountMembers;
        }
      }

      public static Uri Family
      {
        get
        {
          return EvteTec.family;
        }
      }

      public static Uri AccountDevicesManagement
      {
        get
        {
          return EvteTec.accountDevicesManagement;
        }
      }

      public static Uri ForgotPassword
      {
        get
        {
          return EvteTec.forgotPassword;
        }
      }

      public static Uri SupportFaq
      {
        get
        {
          return EvteTec.supportFaq;
        }
      }

      public static Uri ContactSupport
      {
        get
        {
          return EvteTec.contactSupport;
        }
      }

      public static Uri HelpCenter
      {
        get
        {
          return EvteTec.helpCenter;
        }
      }

      public static Uri Resubscribe
      {
        get
        {
          return EvteTec.resubscribe;
        }
      }

      public static Uri ThreatInformation
      {
        get
        {
          return EvteTec.threatInformation;
        }
      }

      public static Uri UpgradePlan
      {
        get
        {
          return EvteTec.upgradePlan;
        }
      }

      public static Uri TotalCleaner
      {
        get
        {
          return EvteTec.totalCleaner;
        }
      }

      public static Uri TotalCleanerHelp
      {
        get
        {
          return EvteTec.totalCleanerHelp;
        }
      }

      /// <summary>
      /// Runs once per process before the first member access, and the runtime holds other threads
      /// until it ends. If any step throws, the failure surfaces as a TypeInitializationException,
      /// and every later access to any property of this class throws again, not only the one whose
      /// link failed.
      /// </summary>
      static EvteTec()
      {
        // Called before any field is assigned, so if it throws, no link in this class is ever set.
        TKW1L3mlUyvXmg29jA.MKNCJFDFFIBIHBPCFCJAPINGJMFPIAHECGJK();
        // Precedence makes the argument (-1691824449 << 6) ^ -902580172, a compile-time constant;
        // << drops high bits without an overflow check. The single-argument Uri constructor takes
        // a string and accepts only an absolute URI, so a relative or malformed string throws
        // UriFormatException and a null string throws ArgumentNullException.
        EvteTec.createAccountKl = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1691824449 << 6 ^ -902580172));
        EvteTec.createAccount = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(1793044184 << 4 ^ -1376062020));
        EvteTec.privacyPolicy = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-128944561 ^ -128946481));
        EvteTec.termsOfService = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1934150448 ^ -1934152654));
        EvteTec.accountManagement = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-281452490 ^ -281446018));
        EvteTec.accountMembers = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1486311306 ^ -1486313154));
        EvteTec.family = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1745569053 ^ -1745574997));
        // Unary ~ binds tightest, so ~-1553993499 becomes 1553993498 before the XOR with
        // 1553995346.
        EvteTec.accountDevicesManagement = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(~-1553993499 ^ 1553995346));
        EvteTec.forgotPassword = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-528868929 ^ 1391302942 ^ -1298687511));
        EvteTec.supportFaq = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1813363549 ^ -1813357077));
        EvteTec.contactSupport = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1384447713 ^ -1384441759));
        EvteTec.helpCenter = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-775600442 ^ -775594186));
        EvteTec.resubscribe = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(129979846 ^ 129977486));
        // Here unchecked does not change the result, because 1571420121 - 2036581980 is
        // -465161859, which fits in an int.
        EvteTec.threatInformation = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(unchecked(1571420121 - 2036581980) ^ -465164235));
        EvteTec.upgradePlan = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(unchecked(1571420121 - 2036581980) ^ -465164235));
        EvteTec.totalCleaner = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(unchecked(1374076928 + -1404490191) ^ -30411655));
        EvteTec.totalCleanerHelp = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(unchecked(274461562 - -120207538) ^ 394671748));
      }
    }

    /// <summary>
    /// Holds 12 links whose property names are all also found in EvteTec. It is initialized
    /// independently of EvteTec, so reading a link here never runs EvteTec's constructor.
    /// </summary>
    internal static class DalroRex
    {
      private static readonly Uri createAccount;
      private static readonly Uri privacyPolicy;
      private static readonly Uri termsOfService;
      private static readonly Uri accountManagement;
      private static readonly Uri accountMembers;
      private static readonly Uri family;
      private static readonly Uri accountDevicesManagement;
      private static readonly Uri forgotPassword;
      private static readonly Uri supportFaq;
      private static readonly Uri resubscribe;
      private static readonly Uri threatInformation;
      private static readonly Uri upgradePlan;

      public static Uri CreateAccount
      {
        get
        {
          return DalroRex.createAccount;
        }
      }

      public static Uri PrivacyPolicy
      {
        get
        {
          return DalroRex.privacyPolicy;
        }
      }

      public static Uri TermsOfService
      {
        get
        {
          return DalroRex.termsOfService;
        }
      }

      public static Uri AccountManagement
      {
        get
        {
          return DalroRex.accountManagement;
        }
      }

      public static Uri AccountMembers
      {
        get
        {
          return DalroRex.accountMembers;
        }
      }

      public static Uri Family
      {
        get
        {
          return DalroRex.family;
        }
      }

      public static Uri AccountDevicesManagement
      {
        get
        {
          return DalroRex.accountDevicesManagement;
        }
      }

      public static Uri ForgotPassword
      {
        get
        {
          return DalroRex.forgotPassword;
        }
      }

      public static Uri SupportFaq
      {
        get
        {
          return DalroRex.supportFaq;
        }
      }

      public static Uri Resubscribe
      {
        get
        {
          return DalroRex.resubscribe;
        }
      }

      public static Uri ThreatInformation
      {
        get
        {
          return DalroRex.threatInformation;
        }
      }

      public static Uri UpgradePlan
      {
        get
        {
          return DalroRex.upgradePlan;
        }
      }

      /// <summary>
      /// Follows the same steps as the EvteTec constructor: the TKW1L3mlUyvXmg29jA call first, then
      /// one new Uri per field in declaration order. A failure partway through leaves the later
      /// fields null, but the type is then unusable, so callers never observe those nulls.
      /// </summary>
      static DalroRex()
      {
        TKW1L3mlUyvXmg29jA.MKNCJFDFFIBIHBPCFCJAPINGJMFPIAHECGJK();
        // -699898099 - -835378815 is 135480716, well inside int range, so unchecked changes
        // nothing here.
        DalroRex.createAccount = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(unchecked(-699898099 - -835378815) ^ 135487166));
        DalroRex.privacyPolicy = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1574431496 ^ -1574432892));
        DalroRex.termsOfService = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-2010094275 ^ -2010087689));
        // Shift binds tighter than ^, so -71213977 is shifted left by 2 before the XOR with
        // -284856910.
        DalroRex.accountManagement = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-71213977 << 2 ^ -284856910));
        // ^ is left-associative, so 1360517906 ^ -620493682 is combined first and then XORed with
        // -1978416368; XOR being associative, the grouping does not change the value.
        DalroRex.accountMembers = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(1360517906 ^ -620493682 ^ -1978416368));
        DalroRex.family = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-529152743 ^ -529147407));
        DalroRex.accountDevicesManagement = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-528868929 ^ 1391302942 ^ -1298686573));
        // -921999375 + 1816275438 is 894276063, which fits in an int, so the unchecked wrap never
        // happens.
        DalroRex.forgotPassword = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(unchecked(-921999375 + 1816275438) ^ 894274641));
        DalroRex.supportFaq = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-292670335 << 5 ^ -775516726));
        DalroRex.resubscribe = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(1543157774 ^ 1543153214));
        DalroRex.threatInformation = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(1976194830 ^ 1976191328));
        DalroRex.upgradePlan = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-815343687 ^ -815346549));
      }
    }

    /// <summary>
    /// Links for this brand. It has the same set as DalroRex, but it declares and assigns
    /// AccountDevicesManagement before AccountMembers. The order only matters if an earlier
    /// assignment throws.
    /// </summary>
    internal static class Halo
    {
      private static readonly Uri createAccount;
      private static readonly Uri privacyPolicy;
      private static readonly Uri termsOfService;
      private static readonly Uri accountManagement;
      private static readonly Uri accountDevicesManagement;
      private static readonly Uri accountMembers;
      private static readonly Uri family;
      private static readonly Uri forgotPassword;
      private static readonly Uri supportFaq;
      private static readonly Uri resubscribe;
      private static readonly Uri threatInformation;
      private static readonly Uri upgradePlan;

      public static Uri CreateAccount
      {
        get
        {
          return Halo.createAccount;
        }
      }

      public static Uri PrivacyPolicy
      {
        get
        {
          return Halo.privacyPolicy;
        }
      }

      public static Uri TermsOfService
      {
        get
        {
          return Halo.termsOfService;
        }
      }

      public static Uri AccountManagement
      {
        get
        {
          return Halo.accountManagement;
        }
      }

      public static Uri AccountDevicesManagement
      {
        get
        {
          return Halo.accountDevicesManagement;
        }
      }

      public static Uri AccountMembers
      {
        get
        {
          return Halo.accountMembers;
        }
      }

      public static Uri Family
      {
        get
        {
          return Halo.family;
        }
      }

      public static Uri ForgotPassword
      {
        get
        {
          return Halo.forgotPassword;
        }
      }

      public static Uri SupportFaq
      {
        get
        {
          return Halo.supportFaq;
        }
      }

      public static Uri Resubscribe
      {
        get
        {
          return Halo.resubscribe;
        }
      }

      public static Uri ThreatInformation
      {
        get
        {
          return Halo.threatInformation;
        }
      }

      public static Uri UpgradePlan
      {
        get
        {
          return Halo.upgradePlan;
        }
      }

      /// <summary>
      /// Uses the same sequence as the other constructors. It shares no fields with DalroRex even
      /// where the property names match, so each class builds its own instances.
      /// </summary>
      static Halo()
      {
        TKW1L3mlUyvXmg29jA.MKNCJFDFFIBIHBPCFCJAPINGJMFPIAHECGJK();
        Halo.createAccount = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1486311306 ^ -1486311760));
        // >> on a positive int is a plain halving here, so 206322698 >> 1 gives 103161349 before
        // the XOR with 103155065.
        Halo.privacyPolicy = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(206322698 >> 1 ^ 103155065));
        // unchecked is required here. -635643544 + -2020271672 is -2655915216, below int.MinValue,
        // so the constant sum would fail to compile without it. With it, the sum wraps to
        // 1639052080 before the XOR.
        Halo.termsOfService = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(unchecked(-635643544 + -2020271672) ^ 1639050282));
        Halo.accountManagement = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(1657636246 ^ 1657641714));
        Halo.accountDevicesManagement = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-2062625504 ^ -2062628284));
        Halo.accountMembers = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(1976194830 ^ 1976191144));
        Halo.family = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(1986527132 ^ 373938359 ^ 1613641951));
        Halo.forgotPassword = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(1805769675 ^ 1805763853));
        Halo.supportFaq = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-815343687 ^ -815335543));
        Halo.resubscribe = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1957786925 ^ -1957778769));
        // 465420364 + 1316265897 is 1781686261, just under int.MaxValue, so this sum does not
        // wrap.
        Halo.threatInformation = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(unchecked(465420364 + 1316265897) ^ 1781678491));
        Halo.upgradePlan = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(-2001706121 ^ -2001714283));
      }
    }

    /// <summary>
    /// Exposes a single link, SupportFaq, yet its constructor still makes the same leading
    /// TKW1L3mlUyvXmg29jA call before building it.
    /// </summary>
    internal static class Lumen
    {
      private static readonly Uri supportFaq;

      public static Uri SupportFaq
      {
        get
        {
          return Lumen.supportFaq;
        }
      }

      static Lumen()
      {
        TKW1L3mlUyvXmg29jA.MKNCJFDFFIBIHBPCFCJAPINGJMFPIAHECGJK();
        // If this one Uri fails to build, every read of Lumen.SupportFaq throws
        // TypeInitializationException for the rest of the process.
        Lumen.supportFaq = new Uri(z2jc63fLkugS1X8Q9N.tE1kD1vbB(1384200386 ^ 1384192476));
      }
    }
  }
}
