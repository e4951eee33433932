/*
 * Serializable option records for drop-down lists: five Text/Value pairs for adult, kid, free,
 * card month and card year choices, plus name/code pairs for countries and states or provinces.
 * The classes share a shape but are separate types, so one cannot be passed where another is
 * expected.
 */
using System;
namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class AdultListItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }


    [Serializable]
    public class KidListItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }

    [Serializable]
    public class FreeListItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }

    [Serializable]
    public class CreditCardMonthItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }

    [Serializable]
    public class CreditCardYearItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// CountryListItem and StateProvinceListItem use name and code properties instead of Text and
    /// Value, so binding code must name those properties.
    /// </summary>
    [Serializable]
    public class CountryListItem
    {
        public string Country { get; set; }
        public string CountryCode { get; set; }
    }

    [Serializable]
    public class StateProvinceListItem
    {
        public string StateProvince { get; set; }
        public string StateProvinceCode { get; set; }
    }
}
