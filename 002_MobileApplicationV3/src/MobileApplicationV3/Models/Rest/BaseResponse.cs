using System;

namespace Renvedor.MobileApplicationV3.Models.Rest
{

    public class BaseResponse
    {
        public string ErrorMessage { get; set; }
        public Exception Exception { get; set; }

        public bool Success => string.IsNullOrEmpty(ErrorMessage);
    }

}
