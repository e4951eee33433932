/*
 * Builds the ordered flyout menu list. It first pushes a fresh content profile into preferences,
 * then reads VKR accounts only when preferences are available. It then appends fixed entries, each
 * made from a string resource and a drawable. Three account entries are added only when at least
 * one account exists. Without accounts the list has 13 items and with accounts it has 16, so every
 * entry after the rewards item sits three positions later when accounts exist.
 */
using System.Collections.Generic;
using Android.Content;
using Renvedor.AndroidApp;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Models;

namespace Renvedor.AL.Menu {
    internal static class FlyOutNavigation {
        public static List<Renvedor.Mobile.AL.Menu.MenuItem> GetFlyoutMenuItems(Android.Content.Context context)
        {
			// Starts empty, so when preferences are unavailable no account entries appear.
			List<VkrAccount> vkrAccounts = new List<VkrAccount>();
			UserPreference userPreference = new UserPreference();
			ContentProfile contentProfile = new ContentProfileFactory().Construct();
			
			// Runs before any accounts are read from preferences.
			App.Current.Preferences.UpdateContentProfile(contentProfile);
			
			if (contentProfile.IsPreferencesAvailable)
			{
				vkrAccounts = App.Current.Preferences.GetVkrAccounts();
			}

			List<Renvedor.Mobile.AL.Menu.MenuItem> menuItems = new List<Renvedor.Mobile.AL.Menu.MenuItem>();

            //Home
            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.main_menu_home), false, Resource.Drawable.icons_2_white));

            //Campgrounds
            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.main_menu_campgrounds_nearby), false, Resource.Drawable.glyphicons_5_gps_marker));
            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.main_menu_campgrounds_map), false, Resource.Drawable.glyphicons_216_flag));
            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.main_menu_campgrounds_find), false, Resource.Drawable.glyphicons_144_camera));
            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.main_menu_campgrounds_recent), false, Resource.Drawable.glyphicons_303_calendar));
            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.main_menu_campgrounds_favorites), false, Resource.Drawable.glyphicons_187_star));

			//Rewards
            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.main_menu_rewards), false, Resource.Drawable.glyphicons_43_user));
			// A null or empty account list skips all three account entries.
			if (vkrAccounts != null && vkrAccounts.Count > 0)
			{
            	menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.main_menu_account_summary), false, Resource.Drawable.glyphicons_174_plus_sign));
				menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.main_menu_account_reservations), false, Resource.Drawable.glyphicons_461_notes_2));
				menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.main_menu_account_vkr_card), false, Resource.Drawable.glyphicons_320_thumbs_up));
			}
            // Offers is always added, directly after the account entries when they exist and
            // otherwise directly after the rewards entry.
            menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.main_menu_offers), false, Resource.Drawable.glyphicons_320_thumbs_up));

			//Extras
			menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.ExtrasLabel), true, 0));
			menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.main_menu_notifications), false, Resource.Drawable.glyphicons_59_bell));
			menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.main_menu_feedback), false, Resource.Drawable.glyphicons_178_cloud_upload));
			menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.main_menu_about), false, Resource.Drawable.glyphicons_195_circle_info));
			menuItems.Add(new Renvedor.Mobile.AL.Menu.MenuItem(context.GetString(Resource.String.main_menu_settings), false, Resource.Drawable.glyphicons_114_usb));

            return menuItems;
        }
	}
}
