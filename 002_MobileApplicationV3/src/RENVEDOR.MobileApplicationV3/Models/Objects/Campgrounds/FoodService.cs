/*
 * Models a campground's food service. A FoodService holds menus, uploaded menu files, opening
 * hours, photos and specials, and each menu holds items that can have priced sub-items and photos.
 * Menus, items and sub-items each carry an OrderNum. No list property has an initializer, so each
 * list is null until set.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models.Objects.Campgrounds
{
    public class FoodService
    {
        public string Alias { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public List<FoodServiceMenu> Menus { get; set; }
        /// <summary>
        /// Uploads carry only a title and a URL, unlike the structured menus.
        /// </summary>
        public List<FoodServiceMenuUpload> MenuUploads { get; set; }
        public List<FoodServiceHours> Hours { get; set; }
        public List<FoodServicePhoto> Photos { get; set; }
        public List<FoodServiceSpecial> Specials { get; set; }
    }

    public class FoodServiceMenu
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public int OrderNum { get; set; }
        public List<FoodServiceMenuItem> MenuItems { get; set; }
    }

    public class FoodServiceMenuItem
    {
        /// <summary>
        /// Declares one value, None, which is also the default Category.
        /// </summary>
        public enum FoodServiceMenuCategories
        {
            None
        }

        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Price is a decimal, so amounts like 4.99 stay exact.
        /// </summary>
        public decimal Price { get; set; }
        public int OrderNum { get; set; }
        public FoodServiceMenuCategories Category { get; set; }
        public List<FoodServiceMenuSubItem> SubItems { get; set; }
        public List<FoodServiceMenuItemPhoto> Photos { get; set; }
    }

    public class FoodServiceMenuSubItem
    {
        public string Title { get; set; }
        public decimal Price { get; set; }
        public int OrderNum { get; set; }
    }

    public class FoodServiceMenuItemPhoto
    {
        public string Title { get; set; }
        public string Url { get; set; }
    }

    public class FoodServiceMenuUpload
    {
        public string Title { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// Days is a list of strings. StartDate and EndDate stay DateTime.MinValue when unset.
    /// </summary>
    public class FoodServiceHours
    {
        public string Title { get; set; }
        public string Hours { get; set; }
        public List<string> Days { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class FoodServicePhoto
    {
        public string Title { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Width and Height plus the four integer coordinates X, Y, X2 and Y2 are all 0 by default.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int X2 { get; set; }
        public int Y2 { get; set; }
    }

    public class FoodServiceSpecial
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
