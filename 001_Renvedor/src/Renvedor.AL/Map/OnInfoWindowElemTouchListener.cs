/*
 * Tracks presses on one view inside a map info window. Touch down inside the view swaps in the
 * pressed drawable, and touch up schedules a confirm 150 ms later. Cancel, or a move outside the
 * view, restores the normal drawable. The confirm raises OnClickConfirmed only if the press is
 * still active then. After each drawable swap the marker's info window is shown again to redraw
 * it, so SetMarker must be called first.
 */
using System;
using Android.Views;
using Android.Graphics.Drawables;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;

namespace Renvedor.AL.Map
{
    public class OnInfoWindowElemTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        /// <summary>
        /// Starts with an empty handler so raising the event needs no null check.
        /// </summary>
        public event EventHandler<EventArgs> OnClickConfirmed = delegate { };
		private View _vView;
		private Drawable _dDrawableNormal;
		private Drawable _dDrawablePressed;
		private Handler _hHandler = new Handler();
		private Marker _mMarker;
		private bool _bPressed;
		private Action _aConfirmClick;

		public OnInfoWindowElemTouchListener (View view, Drawable bgDrawableNormal, Drawable bgDrawablePressed)
		{
			_vView = view;
			_dDrawableNormal = bgDrawableNormal;
			_dDrawablePressed = bgDrawablePressed;

			_aConfirmClick = delegate
			{
				ConfirmClick();
			};
		}

		public void SetMarker (Marker marker)
		{
			_mMarker = marker;
		}

		public bool OnTouch (View v, MotionEvent e)
		{
			// The bounds are checked in view-local coordinates, and any point outside ends the
			// press.
			if ((0 <= e.GetX () && e.GetX () <= _vView.Width) && (0 <= e.GetY () && e.GetY () <= _vView.Height))
			{
				switch(e.ActionMasked)
				{
					case MotionEventActions.Down:
						StartPress ();
						break;
					case MotionEventActions.Up:
						// A later Down calls StartPress, which removes this pending confirm.
						_hHandler.PostDelayed (_aConfirmClick, 150);
						break;
					case MotionEventActions.Cancel:
						EndPress ();
						break;
				}
			}
			else
			{
				EndPress ();
			}

			// Returns false so the touch is not consumed.
			return false;
		}

		private void StartPress ()
		{
			if (!_bPressed)
			{
				_bPressed = true;
				_hHandler.RemoveCallbacks (_aConfirmClick);
				_vView.SetBackgroundDrawable (_dDrawablePressed);

				if (_mMarker != null)
				{
					_mMarker.ShowInfoWindow ();
				}
			}
		}

		/// <summary>
		/// Returns true only when a press was active, which lets ConfirmClick fire at most once per
		/// press.
		/// </summary>
		private bool EndPress ()
		{
			if (_bPressed)
			{
				_bPressed = false;
				_hHandler.RemoveCallbacks (_aConfirmClick);
				_vView.SetBackgroundDrawable (_dDrawableNormal);

				if (_mMarker != null)
				{
					_mMarker.ShowInfoWindow ();
				}

				return true;
			}

			return false;
		}

		private void ConfirmClick ()
		{
			if (EndPress ())
			{
				OnClickConfirmed(this, new EventArgs ());
			}
		}
    }
}
