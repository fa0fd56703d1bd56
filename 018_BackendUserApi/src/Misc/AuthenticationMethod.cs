/*
 * Represents a sign-in method as a lower-cased name. There is one shared instance per known
 * method, and a lookup maps any name onto those instances or onto a fresh one. Equality is not
 * overridden, so predefined values compare by reference.
 */
using System;
using System.Linq;

namespace Backend.UserApi.Misc
{
    public class AuthenticationMethod
    {
        public static readonly AuthenticationMethod OAuth = new AuthenticationMethod("oauth");

        public static readonly AuthenticationMethod Live = new AuthenticationMethod("live");

        public static readonly AuthenticationMethod Google = new AuthenticationMethod("google");

        public static readonly AuthenticationMethod Twitter = new AuthenticationMethod("twitter");

        public static readonly AuthenticationMethod Facebook = new AuthenticationMethod("facebook");

        public static readonly AuthenticationMethod Anonymous = new AuthenticationMethod("anonymous");

        public static readonly AuthenticationMethod Firebase = new AuthenticationMethod("firebase");

        public static readonly AuthenticationMethod GitHub = new AuthenticationMethod("github");

        public static readonly AuthenticationMethod Aura = new AuthenticationMethod("aura");

        /// <summary>
        /// Parse searches this array in order, and since all the names differ, at most one entry
        /// can match.
        /// </summary>
        public static readonly AuthenticationMethod[] Choices =
        {
            OAuth,
            Live,
            Google,
            Twitter,
            Facebook,
            Anonymous,
            Firebase,
            GitHub,
            Aura
        };

        private readonly string _method;

        private AuthenticationMethod(string methodName)
        {
            // Lower-casing with the invariant culture keeps stored names independent of the
            // current locale.
            _method = methodName.ToLowerInvariant();
        }

        public virtual string Method => _method;

        public static AuthenticationMethod Parse(string method)
        {
            Check.NotNull(method, nameof(method));

            // For example, "GitHub" returns the shared GitHub instance regardless of case, while
            // "Custom" matches nothing and yields a new instance with Method "custom" on every
            // call.
            return Choices.FirstOrDefault(x => x.Method.Equals(method, StringComparison.OrdinalIgnoreCase)) ?? new AuthenticationMethod(method);
        }

        public override string ToString()
        {
            return Method;
        }
    }
}
