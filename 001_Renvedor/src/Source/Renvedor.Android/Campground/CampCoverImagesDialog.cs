using System;
using System.Collections.Generic;

using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.Models;

namespace Renvedor.Mobile.AL.Campground
{
	/// <summary>
	/// Full screen view of a cover photo of a campground
	/// </summary>
	public class CampCoverImagesDialog : CampImagesDialog
	{
		protected override List<string> GetImageUrls(string sImages)
		{
			List<CoverPhoto> lCoverPhotos = String.IsNullOrEmpty(sImages) ? null : SerializationHelper.DeserializeObject<List<CoverPhoto>>(sImages);
			return lCoverPhotos == null ? null : lCoverPhotos.ConvertAll(p => "https://renvedor.com/" + p.ImageUrl);
		}
	}
}
