/*
 * Builds the list of food services for one campground from its XML element, walking
 * foodservices/foodservice and, for each one, its menus (with menu items, their sub-items and
 * photos), uploaded menus, opening hours, photos and specials. Every collection is created empty
 * before its section is read, so a missing or empty section leaves an empty list rather than null.
 * Photo and upload URLs are resolved against the campground's content path, built from generalinfo
 * values read once before the loop.
 */
using Renvedor.MobileApplicationV3.Models.Objects.Campgrounds;
using Renvedor.MobileApplicationV3.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class FoodServiceFactory
    {
        /// <summary>
        /// Required child elements are read through Element(...).Value, which throws a
        /// NullReferenceException when the element is absent; only the sections and photo
        /// coordinates guarded below are optional.
        /// </summary>
        public static List<FoodService> Construct(XElement xeCampground)
        {
            var foodServices = new List<FoodService>();

            // Reassigned to a fresh instance on each pass of the food service loop, so no state
            // carries over between food services.
            FoodService foodService = null;

            // When there is no foodservice element, the method returns an empty list, not null,
            // and does not touch generalinfo.
            if (xeCampground.Elements("foodservices").Any() && xeCampground.Elements("foodservices").Elements("foodservice").Any())
            {
                // Alias and base URL are trimmed once here and reused for every URL built below.
                string campgroundAlias = xeCampground.Element("generalinfo").Element("alias").Value.Trim();
                string baseUrl = xeCampground.Element("generalinfo").Element("website").Element("url").Value.Trim();

                // Element returns only the first foodservices element, so foodservice entries
                // under any later foodservices element are not read.
                foreach (XElement xeFoodService in xeCampground.Element("foodservices").Elements("foodservice"))
                {
                    foodService = new FoodService();

                    // Unlike alias and url above, these text values keep any surrounding
                    // whitespace from the XML.
                    foodService.Alias = xeFoodService.Element("alias").Value;
                    foodService.Title = xeFoodService.Element("title").Value;
                    foodService.Description = xeFoodService.Element("description").Value;

                    foodService.Menus = new List<FoodServiceMenu>();

                    if (xeFoodService.Elements("menus").Any() && xeFoodService.Elements("menus").Elements("menu").Any())
                    {
                       
                        foreach (XElement xeMenu in xeFoodService.Elements("menus").Elements("menu"))
                        {
                            FoodServiceMenu foodServiceMenu = new FoodServiceMenu();

                            foodServiceMenu.Title = xeMenu.Element("title").Value;
                            foodServiceMenu.Description = xeMenu.Element("description").Value;
                            // Convert.ToInt16 parses with the current culture and throws on
                            // non-numeric text or on values outside -32768 to 32767.
                            foodServiceMenu.OrderNum = Convert.ToInt16(xeMenu.Element("order").Value);

                            foodServiceMenu.MenuItems = new List<FoodServiceMenuItem>();

                            if (xeMenu.Elements("menuitems").Any() && xeMenu.Elements("menuitems").Elements("menuitem").Any())
                            {
                                foreach (XElement xeMenuItem in xeMenu.Elements("menuitems").Elements("menuitem"))
                                {
                                    FoodServiceMenuItem foodServiceMenuItem = new FoodServiceMenuItem();

                                    foodServiceMenuItem.Title = xeMenuItem.Element("title").Value;
                                    foodServiceMenuItem.Description = xeMenuItem.Element("description").Value;

                                    // InvariantCulture makes a price such as "12.50" read as
                                    // twelve and a half on any device locale; a locale that uses a
                                    // decimal comma would otherwise misread it.
                                    foodServiceMenuItem.Price = Convert.ToDecimal(xeMenuItem.Element("price").Value, CultureInfo.InvariantCulture);

                                    foodServiceMenuItem.OrderNum = Convert.ToInt16(xeMenuItem.Element("order").Value);

                                    FoodServiceMenuItem.FoodServiceMenuCategories foodServiceMenuCategory;

                                    // TryParse is case-sensitive here and also accepts numeric
                                    // text such as "3". When parsing fails, Category is not
                                    // assigned and keeps the value it had when the item was
                                    // created.
                                    if (Enum.TryParse<FoodServiceMenuItem.FoodServiceMenuCategories>(xeMenuItem.Element("category").Value, out foodServiceMenuCategory))
                                    {
                                        foodServiceMenuItem.Category = foodServiceMenuCategory;
                                    }

                                    foodServiceMenuItem.SubItems = new List<FoodServiceMenuSubItem>();

                                    // Sub-items are price variants with a title, price and order
                                    // but no description.
                                    if (xeMenuItem.Elements("subitems").Any() && xeMenuItem.Elements("subitems").Elements("subitem").Any())
                                    {
                                        foreach (XElement xeSubItem in xeMenuItem.Elements("subitems").Elements("subitem"))
                                        {
                                            FoodServiceMenuSubItem foodServiceMenuSubItem = new FoodServiceMenuSubItem();

                                            foodServiceMenuSubItem.Title = xeSubItem.Element("title").Value;
                                            foodServiceMenuSubItem.Price = Convert.ToDecimal(xeSubItem.Element("price").Value, CultureInfo.InvariantCulture);
                                            foodServiceMenuSubItem.OrderNum = Convert.ToInt16(xeSubItem.Element("order").Value);

                                            foodServiceMenuItem.SubItems.Add(foodServiceMenuSubItem);
                                        }
                                    }

                                    foodServiceMenuItem.Photos = new List<FoodServiceMenuItemPhoto>();

                                    if (xeMenuItem.Elements("photos").Any() && xeMenuItem.Elements("photos").Elements("photo").Any())
                                    {
                                        foreach (XElement xePhoto in xeMenuItem.Elements("photos").Elements("photo"))
                                        {
                                            FoodServiceMenuItemPhoto foodServiceMenuItemPhoto = new FoodServiceMenuItemPhoto();

                                            foodServiceMenuItemPhoto.Title = xePhoto.Element("title").Value;

                                            // The relative url is appended after "foodservices/".
                                            // For example, a url of "a.jpg" gives the content path
                                            // followed by "foodservices/a.jpg".
                                            foodServiceMenuItemPhoto.Url = $"{CampgroundsBLL.GetContentPath(baseUrl, campgroundAlias)}foodservices/{xePhoto.Element("url").Value}";

                                            foodServiceMenuItem.Photos.Add(foodServiceMenuItemPhoto);
                                        }
                                    }

                                    foodServiceMenu.MenuItems.Add(foodServiceMenuItem);
                                }
                            }

                            foodService.Menus.Add(foodServiceMenu);
                        }
                    }

                    // Assigned before the check so that a food service without menuuploads still
                    // has an empty list.
                    foodService.MenuUploads = new List<FoodServiceMenuUpload>();

                    // Uploaded menus sit under menuuploads but use "menu" child elements, the same
                    // name used inside menus.
                    if (xeFoodService.Elements("menuuploads").Any() && xeFoodService.Elements("menuuploads").Elements("menu").Any())
                    {
                        foodService.MenuUploads = new List<FoodServiceMenuUpload>();

                        foreach (XElement xeUpload in xeFoodService.Elements("menuuploads").Elements("menu"))
                        {
                            FoodServiceMenuUpload foodServiceMenuUpload = new FoodServiceMenuUpload();

                            foodServiceMenuUpload.Title = xeUpload.Element("title").Value;
                            foodServiceMenuUpload.Url = $"{CampgroundsBLL.GetContentPath(baseUrl, campgroundAlias)}foodservices/{xeUpload.Element("url").Value}";

                            foodService.MenuUploads.Add(foodServiceMenuUpload);
                        }
                    }

                    foodService.Hours = new List<FoodServiceHours>();

                    // Each entry is a "hours" element inside the "hours" section, and it has its
                    // own "hours" child holding the time text read below.
                    if (xeFoodService.Elements("hours").Any() && xeFoodService.Elements("hours").Elements("hours").Any())
                    {
                        foreach (XElement xeHours in xeFoodService.Elements("hours").Elements("hours"))
                        {
                            FoodServiceHours foodServiceHours = new FoodServiceHours();

                            foodServiceHours.Title = xeHours.Element("title").Value;
                            foodServiceHours.Hours = xeHours.Element("hours").Value;

                            // The split does not trim, so "Mon, Tue" yields "Mon" and " Tue", and
                            // an empty days element yields one empty string.
                            foodServiceHours.Days = xeHours.Element("days").Value.Split(',').ToList();

                            // Convert.ToDateTime uses the current culture, so how a date such as
                            // "03/04/2024" is read depends on the device locale.
                            foodServiceHours.StartDate = Convert.ToDateTime(xeHours.Element("startdate").Value);
                            foodServiceHours.EndDate = Convert.ToDateTime(xeHours.Element("enddate").Value);

                            foodService.Hours.Add(foodServiceHours);
                        }
                    }

                    foodService.Photos = new List<FoodServicePhoto>();

                    if (xeFoodService.Elements("photos").Any() && xeFoodService.Elements("photos").Elements("photo").Any())
                    {
                        foreach (XElement xePhoto in xeFoodService.Elements("photos").Elements("photo"))
                        {
                            FoodServicePhoto foodServicePhoto = new FoodServicePhoto();

                            foodServicePhoto.Title = xePhoto.Element("title").Value;

                            foodServicePhoto.Url = $"{CampgroundsBLL.GetContentPath(baseUrl, campgroundAlias)}foodservices/{xePhoto.Element("url").Value}";

                            // Width and height are optional and default to 0 when the element is
                            // missing, but a present element with non-numeric text throws.
                            foodServicePhoto.Width = xePhoto.Element("width") != null ? Convert.ToInt32(xePhoto.Element("width").Value.Trim()) : 0;
                            foodServicePhoto.Height = xePhoto.Element("height") != null ? Convert.ToInt32(xePhoto.Element("height").Value.Trim()) : 0;

                            // Crop coordinates follow the same rule: a missing element gives 0.
                            foodServicePhoto.X = xePhoto.Element("x") != null ? Convert.ToInt32(xePhoto.Element("x").Value) : 0;
                            foodServicePhoto.Y = xePhoto.Element("y") != null ? Convert.ToInt32(xePhoto.Element("y").Value) : 0;

                            foodServicePhoto.X2 = xePhoto.Element("x2") != null ? Convert.ToInt32(xePhoto.Element("x2").Value) : 0;
                            foodServicePhoto.Y2 = xePhoto.Element("y2") != null ? Convert.ToInt32(xePhoto.Element("y2").Value) : 0;

                            foodService.Photos.Add(foodServicePhoto);
                        }
                    }

                    foodService.Specials = new List<FoodServiceSpecial>();

                    if (xeFoodService.Elements("specials").Any() && xeFoodService.Elements("specials").Elements("special").Any())
                    {
                        foreach (XElement xeSpecial in xeFoodService.Elements("specials").Elements("special"))
                        {
                            FoodServiceSpecial foodServiceSpecial = new FoodServiceSpecial();

                            foodServiceSpecial.Title = xeSpecial.Element("title").Value;
                            foodServiceSpecial.Description = xeSpecial.Element("description").Value;

                            foodService.Specials.Add(foodServiceSpecial);
                        }
                    }

                    // Food services are added in document order, and so are the menus, items,
                    // photos and other entries within each.
                    foodServices.Add(foodService);
                }
            }

            return foodServices;
        }
    }
}
