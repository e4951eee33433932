/*
 * Copies a service-layer category tree into the app's Categories model, one category at a time
 * with its subcategories nested inside. The total count and the error message are passed through
 * unchanged. The service types are qualified with ObveTiaServices to keep them apart from the app
 * models that share their names.
 */
using Renvedor.ObveTiaServices;
using System.Collections.Generic;

namespace Renvedor.Mobile.Models.Factories
{
    public class CategoriesFactory
    {
        public CategoriesFactory()
        {
        }

        public static Categories Construct(ObveTiaServices.Categories sasCategories)
        {
            Categories categories = new Categories();
            categories.TotalCount = sasCategories.TotalCount;

            List<Category> ccategories = new List<Category>();

            foreach(ObveTiaServices.Category cat in sasCategories.CategoryList)
            {
                Category c = new Category();
                c.CategoryID = cat.id;
                c.Title = cat.title;

                // When a category has no subcategory list, SubCategories is left unassigned rather
                // than set to an empty list, so callers may see it unset.
                if (cat.subCategories != null)
                {
                    List<SubCategory> subCategories = new List<SubCategory>();
                    foreach (ObveTiaServices.SubCategory subcat in cat.subCategories)
                    {
                        SubCategory sub = new SubCategory();
                        sub.CategoryID = subcat.id;
                        sub.Title = subcat.title;                        
                        subCategories.Add(sub);
                    }

                    c.SubCategories = subCategories;
                }
                    

                ccategories.Add(c);
            }

            categories.CategoryList = ccategories;
            // The error message is copied after the list is built, so a response that carries an
            // error still returns whatever categories it contained.
            categories.ErrorMessage = sasCategories.ErrorMessage;

            return categories;
        }
    }
}
