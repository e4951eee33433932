/*
 * Maps one partner XML element to a partner object, reading each field from a same-named child
 * element in the given namespace. A missing child leaves its property null.
 */
using Renvedor.MobileApplicationV3.Models.Objects.ExclusiveSavings;
using System.Xml.Linq;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class ExclusiveSavingsFactory
    {
        public RenvedorPartner Construct(XElement xeExclusiveSavingsPartner, XNamespace nameSpace)
        {
            // Logo is a fixed content base path plus the Logo element's value plus an image preset
            // query. If Logo is absent, the null joins as an empty string, so the path still forms
            // but has no file name.
            return new RenvedorPartner
            {
                ID = xeExclusiveSavingsPartner.Element(nameSpace + "ExclusiveSavingsID")?.Value,
                Title1 = xeExclusiveSavingsPartner.Element(nameSpace + "Title1")?.Value,
                Title2 = xeExclusiveSavingsPartner.Element(nameSpace + "Title2")?.Value,
                Description = xeExclusiveSavingsPartner.Element(nameSpace + "Description")?.Value,
                Logo = "https://renvedor.com/content/campgrounds/_all/exclusivesavings/" + xeExclusiveSavingsPartner.Element(nameSpace + "Logo")?.Value + "?preset=exclusiveofferphoto",
                Url = xeExclusiveSavingsPartner.Element(nameSpace + "URL")?.Value
            };
        }
    }
}
