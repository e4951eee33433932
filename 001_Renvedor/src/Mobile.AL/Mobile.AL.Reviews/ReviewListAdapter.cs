using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

using Renvedor.Mobile.Models;
using System;


namespace Renvedor.Mobile.AL.Reviews
{
	/// <summary>
	/// Review list adapter
	/// </summary>
	internal class ReviewListAdapter : BaseAdapter<Review>
	{
		#region Constants and Fields

		/// <summary>
		/// The c context.
		/// </summary>
		private Context _cContext;

		/// <summary>
		/// The _li inflater.
		/// </summary>
		private LayoutInflater _liInflater;

		/// <summary>
		/// The _l list.
		/// </summary>
		private List<Review> _lList = new List<Review>();
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new instance of the Review List Adapter object
		/// </summary>
		/// <param name="cContext">Context</param>
		/// <param name="lReviews">List of reviews</param>
		public ReviewListAdapter(Context cContext, List<Review> lReviews)
		{
			_cContext = cContext;
			_lList = lReviews;
			_liInflater = (LayoutInflater) cContext.GetSystemService ("layout_inflater");
	
		}
		#endregion

		#region BaseAdapter Methods

		/// <summary>
		/// The get view.
		/// </summary>
		/// <param name="iPosition">I position.</param>
		/// <param name="vConvertView">V convert view.</param>
		/// <param name="vgParent">Vg parent.</param>
		/// <returns>
		/// The get view.
		/// </returns>
		public override View GetView (int iPosition, View vConvertView, ViewGroup vgParent)
		{
			// Create new view if null was sent in
			View vView = vConvertView;

			// Get review from list
			Review oObject = _lList [iPosition];

			// Verify object isn't null
			if (oObject != null) 
			{
				// Initialize new view if needed
				if (vView == null) 
				{
					// Inflate new view
					vView = _liInflater.Inflate (Resource.Layout.ReviewListRow, vgParent, false);
				}

				// Site Type icon
				ImageView setImage = vView.FindViewById<ImageView> (Resource.Id.review_sitetype);

				// Verify ImageView is not null
				if (setImage != null) 
				{
					if (oObject.SiteTypeCategoryCode == "R")
						setImage.SetImageResource (Resource.Drawable.rvliner_icon);
					else if (oObject.SiteTypeCategoryCode == "K")
						setImage.SetImageResource (Resource.Drawable.kab_icon);
					else if (oObject.SiteTypeCategoryCode == "T")
						setImage.SetImageResource (Resource.Drawable.tent_icon);
					else
						setImage.SetImageResource (Resource.Drawable.location_icon);

				}

				RatingBar rbRating = vView.FindViewById<RatingBar> (Resource.Id.review_rating);

				// Verify votes isn't null
				if (rbRating != null) 
				{
					// Make visible
					rbRating.Visibility = ViewStates.Visible;
			
					// Not clickable
					rbRating.Clickable = false;

					// Half star step size
					rbRating.StepSize = .5f;
			
					// Set rating value
					rbRating.Rating = (float)(float)oObject.Rating;

					// Don't receive focus
					rbRating.Focusable = false;

					// Never liked it unless it was on the desktop and mousing over
					rbRating.IsIndicator = true;
		
				}

				// Created Date
				TextView createdDate = (TextView) vView.FindViewById (Resource.Id.review_date);

				// Verify TextView is not null
				if (createdDate != null) 
					createdDate.Text = oObject.DateEntered.ToString ("MMM d, yyyy");

				// Review
				TextView review = (TextView)vView.FindViewById (Resource.Id.review_text);

				// Verify TextView is not null
				if (review != null) 
					review.Text = oObject.ReviewComment;

				// Setup overall Koampground Review
				TextView renvedorReview = (TextView)vView.FindViewById (Resource.Id.review_responsetitle);
				TextView renvedorReviewDescription = (TextView)vView.FindViewById (Resource.Id.review_responsetext);

				if (renvedorReview != null && renvedorReviewDescription != null) 
				{


					renvedorReviewDescription.Visibility = ViewStates.Gone;
					renvedorReview.Visibility = ViewStates.Gone;

					if (!string.IsNullOrEmpty (oObject.ReviewResponse)) 
					{

						renvedorReview.Visibility = ViewStates.Visible;
						renvedorReviewDescription.Visibility = ViewStates.Visible;

						renvedorReviewDescription.Text = oObject.ReviewResponse;
					}
				
				}
			}

			return vView;
		}
	
		/// <summary>
		/// The get item id.
		/// </summary>
		/// <param name="iPosition">I position.</param>
		/// <returns>
		/// The get item id.
		/// </returns>
		public override long GetItemId(int iPosition)
		{ 
			return iPosition;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the count
		/// </summary>
		/// <value>The count</value>
		public override int Count {
			get {
				// Check for null
				if (_lList != null)
				{
					return _lList.Count;
				}

				return 0;
			}
		}

		/// <summary>
		/// Gets the specified item
		/// </summary>
		/// <value>The this[int position].</value>
		public override Review this[int iPosition]
		{
			get 
			{ 
				// Check for null
				if(_lList != null)
				{
					return _lList[iPosition]; 
				}

				return null;
			}
		}
		#endregion

	public void UpdateItems(List<Review> lList)
	{
		_lList = lList;

	}
	}
}
