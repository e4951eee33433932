/*
 * Pairs a menu entry's display text, upper-cased once at construction, with its unchanged command
 * string.
 */
using System;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
  public class CampgroundMenuItem
  {
    public CampgroundMenuItem(string menuItem, string menuCommand)
    {
      // A null menuItem throws NullReferenceException here.
      MenuItem = menuItem.ToUpper();
      MenuCommand = menuCommand;
    }
    public string MenuItem { get; }

    public string MenuCommand { get; }
  }
}
