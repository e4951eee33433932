/*
 * Holds a sign-in result: a token and its expiry time, the email address and user ID, with
 * inherited error status.
 */
using System;

namespace Renvedor.MobileApplicationV3.Models.Rest
{
    public class AuthenticationResponse : BaseResponse
    {
        public string Token { get; set; }
        public DateTime DateTokenExpires { get; set; }
        public string EmailAddress { get; set; }
        public string UserID { get; set; }
    }
}
