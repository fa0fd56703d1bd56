using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;
using Backend.UserApi.Model.Users;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Sign-in request values. Both the user name and the password are marked for inclusion in the
    /// string form used for logging.
    /// </summary>
    public class VerifyParams
    {
        #region Properties

        [StringifyIncluded]
        [ParamName("username")]
        public string UserName => _userName;

        /// <summary>
        /// Marked for the string form, so ToString output holds this value as given.
        /// </summary>
        [ParamName("password")]
        [StringifyIncluded]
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
