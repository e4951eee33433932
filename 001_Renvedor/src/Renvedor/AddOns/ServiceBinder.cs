/*
 * Wraps an Android service in a Binder so that a client in the same process can reach the service
 * object directly once binding succeeds. The service hands out a ServiceBinder that holds a
 * reference to itself. When the system delivers that binder, ServiceConnection keeps it, sets
 * IsBound and raises ServiceConnected with the binder in the event args. OnServiceDisconnected
 * clears the flag, and UpdatingEventArgs carries a text message.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Util;

namespace Renvedor.Mobile.AL.Services
{
    public class ServiceBinder<T> : Binder where T : Service
    {
        protected T service;

        public T Service { get { return service; } }

        public bool IsBound { get; set; }

        public ServiceBinder(T service)
        {
            this.service = service;
        }
    }

    public class ServiceConnectedEventArgs<T> : EventArgs where T : Service
    {
        public ServiceBinder<T> Binder { get; set; }
    }

    public class ServiceConnection<T> : Java.Lang.Object, IServiceConnection where T : Service
    {
        protected ServiceBinder<T> binder;
        public ServiceBinder<T> Binder
        {
            get { return binder; }
            set { binder = value; }
        }

        /// <summary>
        /// Starts with an empty delegate, so raising the event needs no null check when no handler
        /// is attached.
        /// </summary>
        public event EventHandler<ServiceConnectedEventArgs<T>> ServiceConnected = delegate { };

        public ServiceConnection(ServiceBinder<T> binder)
        {
            // A null argument leaves the field unset until OnServiceConnected supplies a binder.
            if (binder != null)
            {
                this.binder = binder;
            }
        }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            // Only a binder of this exact generic type is accepted; any other IBinder is ignored,
            // and no event fires.
            var serviceBinder = service as ServiceBinder<T>;
            if (serviceBinder != null)
            {
                binder = serviceBinder;
                binder.IsBound = true;
                Log.Debug("ServiceConnection", "OnServiceConnected Called");
                ServiceConnected(this, new ServiceConnectedEventArgs<T>{Binder = serviceBinder});
            }
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            binder.IsBound = false;
        }
    }

    public class UpdatingEventArgs : EventArgs
    {
        public string Message;
    }


}
