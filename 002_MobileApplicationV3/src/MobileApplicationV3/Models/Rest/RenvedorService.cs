/*
 * Models XML replies whose single root element carries one plain value as text. Each XmlText
 * string property converts to and from a typed XmlIgnore property, so the serializer only ever
 * handles strings. Three types carry base64 bytes, a long revision and a DateTime. The
 * notification-preference types carry only the inherited error fields.
 */
using System;
using System.Xml.Serialization;

namespace Renvedor.MobileApplicationV3.Models.Rest
{
    [XmlRoot(ElementName = "base64Binary", Namespace = "http://api.campservice.example/")]
    public class GetContentUpdateResponse : BaseResponse
    {
        [XmlIgnore]
        public byte[] Data { get; set; }
        /// <summary>
        /// The serializer reads and writes this string, and setting it decodes into Data. Null maps
        /// to null both ways, and Data {1,2,3} reads back as "AQID".
        /// </summary>
        [XmlText]
        public string Base64Bytes
        {
            get
            {
                if (Data != null)
                {
                    return System.Convert.ToBase64String(Data);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                Data = value == null ? null : System.Convert.FromBase64String(value);
            }
        }
    }

    [XmlRoot(ElementName = "long", Namespace = "http://api.campservice.example/")]
    public class GetCurrentRevisionResponse : BaseResponse
    {
        [XmlIgnore]
        public long Revision { get; set; }

        [XmlText]
        public string RevisionText
        {
            get
            {
                // A Revision of 0 yields null, so no text is written for it.
                if (Revision != 0)
                {
                    return Convert.ToString(Revision);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Null or unparsable text makes TryParse fail and leaves r at 0, so a bad value
                // becomes revision 0 instead of throwing.
                long.TryParse(value, out long r);

                this.Revision = r;
            }
        }
    }

    [XmlRoot(ElementName = "DateTime", Namespace = "http://api.campservice.example/")]
    public class GetRevisionDateResponse : BaseResponse
    {
        [XmlIgnore]
        public DateTime RevisionDate { get; set; }

        [XmlText]
        public string RevisionText
        {
            get
            {
                // Formatting here and parsing below both use the current culture.
                return Convert.ToString(RevisionDate);
            }
            set
            {
                // When parsing fails, revisionDate is DateTime.MinValue, and that is what gets
                // stored.
                DateTime.TryParse(value, out DateTime revisionDate);

                RevisionDate = revisionDate;
            }
        }
    }

    [XmlRoot(ElementName = "AddNotificationPreferenceResponse",Namespace ="http://api.campservice.example/")]
    public class AddNotificationPreferenceResponse : BaseResponse
    {
    }

    [XmlRoot(ElementName = "DeleteAllNotificationPreferencesResponse", Namespace = "http://api.campservice.example/")]
    public class DeleteAllNotificationPreferencesResponse : BaseResponse
    {

    }

    [XmlRoot(ElementName = "DeleteNotificationPreferenceResponse", Namespace = "http://api.campservice.example/")]
    public class DeleteNotificationPreferenceResponse : BaseResponse
    {
    }
}
