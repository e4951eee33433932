/*
 * Feeds a list of notification models to an Android list view, one inflated row per item, binding
 * its title, a trimmed message and a dimmed look for viewed items. Rows are recycled: a view
 * holder is cached on each row's tag, and the delete button carries the row's current position in
 * its own tag. Clicking delete looks up the notification at that position and raises
 * OnNotificationDeleted with its ID. The adapter never removes the item itself; subscribers act on
 * the ID and can pass a new list through UpdateItems.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Renvedor.Mobile.AL.Notifications
{
    public class NotificationListAdapter : BaseAdapter<Renvedor.Mobile.Models.Notification>
    {
        Context _cContext;
        LayoutInflater _liInflater;
        List<Renvedor.Mobile.Models.Notification> _lList = new List<Renvedor.Mobile.Models.Notification>();
        /// <summary>
        /// Caches the child views found in an inflated row, so recycled rows skip the FindViewById
        /// lookups.
        /// </summary>
        public class NotificationListViewHolder : Java.Lang.Object
        {
            public Android.Widget.RelativeLayout rlList { get; set; }
            public Android.Widget.ImageView ivImageView { get; set; }
            public Android.Widget.TextView tvTitle { get; set; }
            public Android.Widget.TextView tvDescription { get; set; }
            public int NotificationID { get; set; }
            public ImageButton btnDelete { get; set; }
        }
        /// <summary>
        /// Wraps the row position in a Java object so it can be stored as a view tag.
        /// </summary>
        public class NotificationListPostion : Java.Lang.Object
        {
            public int Position { get; set; }
        }
        public class NotificationDeletedEventArgs: EventArgs
        {
            public int ID;
        }

        /// <summary>
        /// Starts with an empty delegate, so raising the event with no subscribers does not throw.
        /// </summary>
        public event EventHandler<NotificationDeletedEventArgs> OnNotificationDeleted = delegate { };

        public NotificationListAdapter(Context cContext, List<Renvedor.Mobile.Models.Notification> lList)
        {
            _cContext = cContext;
            _lList = lList;
            _liInflater = (LayoutInflater)cContext.GetSystemService(Context.LayoutInflaterService);
        }

        public override View GetView(int iPosition, View vConvertView, ViewGroup vgParent)
        {

            View vRowView = vConvertView;

            var notificationHolder = (NotificationListViewHolder)null;

            var pItem = _lList[iPosition];

            if (pItem != null)
            {

                // A null convert view means no row is available for reuse, so a new one is
                // inflated and its holder and click handler are set up once.
                if (vRowView == null)
                {

                    vRowView = _liInflater.Inflate(Resource.Layout.NotifyListSingleItem, vgParent, false);

                    notificationHolder = new NotificationListViewHolder();
                    notificationHolder.rlList = vRowView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.Notify_Single_List_Main_LinearLayout);
                    notificationHolder.ivImageView = (ImageView)vRowView.FindViewById(Resource.Id.Notify_Single_List_Icon_ImageView);
                    notificationHolder.btnDelete = vRowView.FindViewById<ImageButton>(Resource.Id.Notify_Single_List_Close_Button);
                    notificationHolder.tvTitle = (TextView)vRowView.FindViewById(Resource.Id.Notify_Single_List_Title_TextView);
                    notificationHolder.tvDescription = (TextView)vRowView.FindViewById(Resource.Id.Notify_Single_List_Description_TextView);

                    notificationHolder.NotificationID = Convert.ToInt32(pItem.ID);

                    // The same key is used when the holder is read back for recycled rows, so both
                    // places must change together.
                    vRowView.SetTag(Resource.Layout.MainPageListSingleItem, notificationHolder);

                    if (notificationHolder.btnDelete != null)
                    {
                        // Attached only when the row is first inflated. The row may later show
                        // another item, so the handler reads the position from the button's tag at
                        // click time instead of capturing iPosition.
                        notificationHolder.btnDelete.Click += delegate(object sender, EventArgs e)
                        {
                            var b = sender as ImageButton;
                            if (b != null)
                            {
                                var position = (NotificationListPostion)b.GetTag(Resource.Id.Notify_Single_List_Close_Button);
                                if (position != null)
                                {
                                    var notification = _lList[position.Position];
                                    this.OnNotificationDeleted(this, new NotificationDeletedEventArgs { ID = notification.ID});
                                }
                            }    
                        };
                    }
                }
                else
                {
                    notificationHolder = (NotificationListViewHolder)vRowView.GetTag(Resource.Layout.MainPageListSingleItem);
                }

                if (notificationHolder.btnDelete != null)
                {
                    // Refreshed on every bind, so a recycled row's delete button points at the
                    // item the row now shows.
                    notificationHolder.btnDelete.SetTag(Resource.Id.Notify_Single_List_Close_Button, new NotificationListPostion { Position = iPosition });
                }

                if (notificationHolder.rlList != null)
                {
                    // Both branches are needed because a recycled row may still carry 0.4 alpha
                    // from a viewed item.
                    if (pItem.Status == Renvedor.Mobile.Models.Notification.StatusTypes.Viewed)
                    {
                        Renvedor.Mobile.AL.Helpers.AlphaHelper.SetAlpha(0.4f, notificationHolder.rlList);
                    }
                    else
                    {
                        Renvedor.Mobile.AL.Helpers.AlphaHelper.SetAlpha(1f, notificationHolder.rlList);
                    }
                }

                if (notificationHolder.tvTitle != null)
                {

                    notificationHolder.tvTitle.Text = pItem.Title;
                }
                if (notificationHolder.tvDescription != null)
                {

                    // Messages over 100 characters are cut to their first 100 plus "...", so a
                    // 150-character message becomes 103 characters. Shorter or null messages are
                    // assigned as they are.
                    notificationHolder.tvDescription.Text = pItem.Message != null && pItem.Message.Length > 100 ? pItem.Message.Substring(0, 100) + "..." : pItem.Message;
                }
            }

            // When the item is null, the convert view passed in is returned unchanged.
            return vRowView;
        }

        public override long GetItemId(int iPosition)
        {
            // The position serves as the ID, so IDs follow list order rather than the notification
            // itself.
            return iPosition;
        }

        public override int Count
        {
            get
            {
                if (_lList != null)
                {
                    return _lList.Count;
                }
                return 0;
            }
        }

        public override Renvedor.Mobile.Models.Notification this[int iPosition]
        {
            get
            {
                if (_lList != null)
                {
                    return _lList[iPosition];
                }
                return null;
            }
        }

        /// <summary>
        /// Only swaps the list reference; no change notification is raised here.
        /// </summary>
        public void UpdateItems(List<Renvedor.Mobile.Models.Notification> lList)
        {
            _lList = lList;
        }
    }
}
