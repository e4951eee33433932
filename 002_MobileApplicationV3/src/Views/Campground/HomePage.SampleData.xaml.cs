/*
 * Fills the home page with fixed sample content: a read-only property holding campground menu
 * entries, and a hot deal view model built from literal text that becomes the page's binding
 * context.
 */
using System.Collections.Generic;
using System.Linq;
using Renvedor.MobileApplicationV3.Models.Success;
using Renvedor.MobileApplicationV3.Services;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.ViewModels.Campground;
using Renvedor.MobileApplicationV3.Views.HotDealPopups;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class HomePage : ContentPage
  {
    /// <summary>
    /// Getter-only property, created once per page instance; the list itself stays mutable and
    /// keeps the order written here.
    /// </summary>
    public List<CampgroundMenuItem> menus { get; } = new List<CampgroundMenuItem>
          {
              new CampgroundMenuItem("ALL", "All"),
              new CampgroundMenuItem("SITE B", "SiteB"),
              new CampgroundMenuItem("MINI A", "MiniA"),
              new CampgroundMenuItem("MINI B", "MiniB"),
              new CampgroundMenuItem("CARAVANS", "Caravans"),
              new CampgroundMenuItem("10p MONDAYS", "10pMondays")
          };
    public HomePage()
    {
      // Runs first so the controls declared in XAML exist before the binding context is set.
      InitializeComponent();

      HotDealViewModel viewModel = new HotDealViewModel()
      {
        Code = "43565456",
        Title = "A win-win Deal and stay and win more on the Gold Coast",
        ValidDateRange = "Valid on stays from 1st January 2021 to 31st december 2021",
        PlainDescription = "Book into a Renvedor and you'll instantly get 97 reward points. Collect a certain number of points, and you'll be in the running for 1 of 4 $500 gift cards! The more points you earn, the higher your chances of winning. Remember, points are calculated from total campground spend excluding extras.",
      };
      // XAML bindings without an explicit source now resolve against this view model rather than
      // the page.
      this.BindingContext = viewModel;
    }
  }
}
