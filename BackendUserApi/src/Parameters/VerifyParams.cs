using System;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Verify request parameters. Only the user name is marked StringifyIncluded, so ToString output
    /// leaves the password out.
    /// </summary>
    public class VerifyParams
    {
        public VerifyParams(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }
        [StringifyIncluded]
        [ParamName("username")]
        public string UserName { get; }
        [ParamName("password")]
        public string Password { get; }
        
        /// <summary>
        /// A new mapper instance is returned on each access.
        /// </summary>
        internal static VerifyResponseMapper ResponseMapper => new VerifyResponseMapper();

        /// <summary>
        /// Returns string which represents this instance. Prints all public fields decorated with <see cref="ParamName"/> attribute with theirs name and value.
        /// </summary>
        /// <returns>String which represents this instance.</returns>
        public override string ToString()
        {
            return this.AttributesToString();
        }
    }
}
