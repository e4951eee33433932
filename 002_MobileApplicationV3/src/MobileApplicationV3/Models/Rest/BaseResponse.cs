/*
 * Base for every response type: Success is true only when ErrorMessage is null or empty, and
 * Exception is skipped by XML serialization.
 */
using System;
using System.Xml.Serialization;

namespace Renvedor.MobileApplicationV3.Models.Rest
{

    public class BaseResponse
    {
        public string ErrorMessage { get; set; }
        [XmlIgnore]
        public Exception Exception { get; set; }

        public bool Success => string.IsNullOrEmpty(ErrorMessage);
    }

}
