using System.Linq;

namespace Backend.UserApi.Misc
{
    /// <summary>
    ///     Authentication method type
    /// </summary>
    public class AuthenticationMethod
    {
        /// <summary>
        ///     OAuth authentication method type
        /// </summary>
        public static readonly AuthenticationMethod OAuth = new AuthenticationMethod("OAuth");

        /// <summary>
        ///     Live authentication method type
        /// </summary>
        public static readonly AuthenticationMethod Live = new AuthenticationMethod("Live");

        /// <summary>
        ///     Google authentication method type
        /// </summary>
        public static readonly AuthenticationMethod Google = new AuthenticationMethod("Google");

        /// <summary>
        ///     Twitter authentication method type
        /// </summary>
        public static readonly AuthenticationMethod Twitter = new AuthenticationMethod("Twitter");

        /// <summary>
        ///     Facebook authentication method type
        /// </summary>
        public static readonly AuthenticationMethod Facebook = new AuthenticationMethod("Facebook");

        /// <summary>
        ///     Anonymous authentication method type
        /// </summary>
        public static readonly AuthenticationMethod Anonymous = new AuthenticationMethod("Anonymous");

        /// <summary>
        ///     Firebase authentication method type
        /// </summary>
        public static readonly AuthenticationMethod Firebase = new AuthenticationMethod("Firebase");

        /// <summary>
        ///     GitHub authentication method type
        /// </summary>
        public static readonly AuthenticationMethod GitHub = new AuthenticationMethod("GitHub");

        /// <summary>
        ///     Aura authentication method type
        /// </summary>
        public static readonly AuthenticationMethod Aura = new AuthenticationMethod("Aura");

        /// <summary>
        ///     Gets all available authentication method types to choice
        /// </summary>
        public static readonly AuthenticationMethod[] Choices =
        {
            OAuth, Live, Google, Twitter, Facebook, Anonymous, Firebase, GitHub, Aura
        };

        /// <summary>
        /// Names are stored in lower case, so "GitHub" becomes "github".
        /// </summary>
        private AuthenticationMethod(string methodName)
        {
            // Throws on a null name; Parse checks for this before calling.
            Method = methodName.ToLowerInvariant();
        }

        /// <summary>
        ///     Gets authentication method name
        /// </summary>
        public virtual string Method { get; }

        /// <summary>
        ///     Converts a string to <see cref="AuthenticationMethod" />
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        public static AuthenticationMethod Parse(string method)
        {
            Check.NotNull(method, nameof(method));
            // Matching ignores case, so "GOOGLE" returns the shared Google instance. An unknown
            // name gives a new instance that is not added to Choices, so two such results are
            // never the same reference and equality falls back to reference comparison.
            return Choices.FirstOrDefault(x => x.Method.Equals(method, System.StringComparison.OrdinalIgnoreCase)) ??
                   new AuthenticationMethod(method);
        }

        public override string ToString()
            => Method;
    }
}
