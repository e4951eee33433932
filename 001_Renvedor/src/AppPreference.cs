/*
 * SQLite-stored record of one-time app flags: whether terms were agreed and whether the wizard and
 * no-GPS notice were shown.
 */
using System;

using SQLite;

namespace Renvedor.Mobile.Models
{
	[Serializable]
	public class AppPreference
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
		public bool HasAgreedTerms { get; set; }
		public bool HasDisplayedWizard { get; set; }
        public bool HasDisplayedNoGPS { get; set; }
	}
}
