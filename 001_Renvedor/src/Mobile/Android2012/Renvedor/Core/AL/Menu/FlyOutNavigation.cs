using System.Collections.Generic;
using Android.Content;
using Renvedor.AndroidApp;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Models;

namespace Renvedor.AL.Menu {
    internal static class FlyOutNavigation {
        public static List<Renvedor.Mobile.AL.Menu.MenuItem> GetFlyoutMenuItems(Android.Content.Context context)
        {
			List<VkrAccount> vkrAccounts = new List<VkrAccount>();
			UserPreference userPreference = new UserPreference();
			ContentProfile contentProfile = new ContentProfileFactory().Construct();
			
			App.Current.Preferences.UpdateContentProfile(contentProfile);
			
			if (contentProfile.IsPreferencesAvailable)
			{
				vkrAccounts = App.Current.Preferences.GetVkrAccounts();
			}

			List<Renvedor.Mobile.AL.Menu.MenuItem> menuItems = new List<Renvedor.Mobile.AL.Menu.MenuItem>();

            //Location
            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlLocationListLabel), false, Resource.Drawable.glyphicons_5_gps_marker));

            //Categories
            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlCategoryListLabel), true, 0));
            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlEventListLabel), false, Resource.Drawable.icons_2_white));
            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlActivityListLabel), false, Resource.Drawable.glyphicons_216_flag));
            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlCampListLabel), false, Resource.Drawable.glyphicons_144_camera));
            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlHotDealListLabel), false, Resource.Drawable.glyphicons_320_thumbs_up));
            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlFeatureListLabel), true, 0));
            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlAmenityListLabel), false, Resource.Drawable.glyphicons_174_plus_sign));

			//Reservations
			if (vkrAccounts != null && vkrAccounts.Count > 0)
			{
            	menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlReservationListLabel), false, Resource.Drawable.glyphicons_461_notes_2));
				menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlAvailabilityListLabel), false, Resource.Drawable.glyphicons_303_calendar));
				menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlLoginLabel), false, Resource.Drawable.glyphicons_43_user));
			}

            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlFavoriteListLabel), false, Resource.Drawable.glyphicons_187_star));

			//Extras
			menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.ExtrasLabel), true, 0));
			menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlAlertsLabel), false, Resource.Drawable.glyphicons_59_bell));
			menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlPreferenceSettingsLabel), true, 0));
			menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlUsagePreferencesListLabel), false, Resource.Drawable.glyphicons_114_usb));
			menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlSyncLabel), false, Resource.Drawable.glyphicons_178_cloud_upload));
			menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.AlAboutLabel), false, Resource.Drawable.glyphicons_195_circle_info));

            return menuItems;
        }
	}
}
