using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;
using Backend.UserApi.Model.Users;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Sign-in request values. Only the user name is marked for inclusion in the string form used
    /// for logging; the password is left out of it.
    /// </summary>
    public class VerifyParams
    {
        #region Properties

        [StringifyIncluded]
        [ParamName("username")]
        public string UserName => _userName;

        /// <summary>
        /// Not marked for the string form, so ToString output leaves this value out.
        /// </summary>
        [ParamName("password")]
        public string Password => _password;

        internal static VerifyResponseMapper ResponseMapper => new VerifyResponseMapper();

        #endregion

        private readonly string _userName = default;

        private readonly string _password = default;


        public VerifyParams(string userName, string password)
        {
            _userName = userName;
            _password = password;
        }

        public override string ToString() => this.AttributesToString();
    }
}
