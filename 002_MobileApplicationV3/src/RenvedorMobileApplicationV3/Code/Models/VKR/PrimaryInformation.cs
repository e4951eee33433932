/*
 * XML-serializable member profile under the PrimaryInformation root element. It holds the name
 * parts and one postal address with state and country codes. It also holds one email and one
 * phone, each with a type string.
 */
using System;
using System.Xml.Serialization;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    [XmlRoot(IsNullable = false, ElementName = "PrimaryInformation", Namespace = "http://m.example/vkrmember/")]
    public class PrimaryInformation
    {
        public string PrefixString { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// FullName joins only FirstName and LastName with one space, leaving out the prefix,
        /// middle name and suffix. A null part becomes empty, so a missing last name leaves a
        /// trailing space. Because the property is get-only, XmlSerializer does not write it.
        /// </summary>
        public string FullName
        {
            get
            {
                return this.FirstName + " " + this.LastName;
            }
        }
        public string Suffix { get; set; }
        public string AddressType { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string City { get; set; }
        public string StateProvince { get; set; }
        public string StateProvinceCode { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public string EmailType { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumberType { get; set; }
        public string PhoneNumber { get; set; }
    }
}
