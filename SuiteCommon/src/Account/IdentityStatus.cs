/*
 * Pairs a link with an activation flag, both set once by the constructor and exposed for
 * data-contract serialization; the private setters stop public callers from changing either value
 * afterwards.
 */
using System.Runtime.Serialization;

namespace Suite.Common.Account
{
    [DataContract]
    public class IdentityStatus
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityStatus" /> class.
        /// </summary>
        public IdentityStatus(string link, bool isActivated)
        {
            Link = string.Empty;
            // The argument is stored as given, so a null link stays null despite the empty default
            // above.
            Link = link;
            IsActivated = isActivated;
        }
        [DataMember]
        public string Link
        {
            get;
            private set;
        }
        [DataMember]
        public bool IsActivated
        {
            get;
            private set;
        }
    }
}
