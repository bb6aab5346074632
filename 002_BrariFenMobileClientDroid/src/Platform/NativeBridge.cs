/*
 * Exposes methods to a WebView page's JavaScript and forwards each call to the adapter as an event
 * name plus the raw message string. Each method's JavaScript name comes from its Export attribute,
 * and the adapter receives that name, not the C# method name. The adapter decides what each event
 * means. SettingsWebViewAdapter, for example, handles getNotifications, setNotifications and the
 * two full-screen events.
 */
using System;
using BrariFen.Mobile.Client.Core.Service;
using Android.Content;
using Android.Webkit;
using Java.Interop;

using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android;
using BrariFen.Mobile.Client.Droid.Control;
using BrariFen.Mobile.Client.Droid.Views;
using BrariFen.Mobile.Client.Core.Dto;
using Android.Util;
using MvvmCross.Base;
using Android.App;
using Newtonsoft.Json;
using System.Net.Http;

namespace BrariFen.Mobile.Client.Droid.Platform
{
    public class NativeBridge : Java.Lang.Object
    {
        private IWebViewAdapter adapter;

        public NativeBridge(IWebViewAdapter adapter)
        {
            this.adapter = adapter;
        }

        /// <summary>
        /// WebView calls these methods on a background thread, not the UI thread, so adapters must
        /// dispatch any view work themselves.
        /// </summary>
        [JavascriptInterface]
        [Export("setPlayerData")]
        public void setPlayerData(string msg)
        {
            adapter.JsEventFired("setPlayerData", msg);
        }

        [JavascriptInterface]
        [Export("setNotificatios")]
        public void setNotificatios(string msg)
        {
            adapter.JsEventFired("setNotificatios", msg);
        }

        [JavascriptInterface]
        [Export("setPlayerAccounts")]
        public void setPlayerAccounts(string msg)
        {
            adapter.JsEventFired("setPlayerAccounts", msg);
        }

        [JavascriptInterface]
        [Export("setPlayerBonuses")]
        public void setPlayerBonuses(string msg)
        {
            adapter.JsEventFired("setPlayerBonuses", msg);
        }

        [JavascriptInterface]
        [Export("getNotifications")]
        public void getNotifications(string msg)
        {
            adapter.JsEventFired("getNotifications", msg);
        }

        /// <summary>
        /// The C# name is singular, but the page calls setNotifications, and that is also the event
        /// name passed on.
        /// </summary>
        [JavascriptInterface]
        [Export("setNotifications")]
        public void setNotification(string msg)
        {
            adapter.JsEventFired("setNotifications", msg);
        }

        [JavascriptInterface]
        [Export("fullScreenStart")]
        public void fullScreenStart(string msg)
        {
            adapter.JsEventFired("fullScreenStart", msg);
        }

        /// <summary>
        /// Takes no argument from the page, so the adapter receives null as the message.
        /// </summary>
        [JavascriptInterface]
        [Export("fullScreenStop")]
        public void fullScreenStop()
        {
            adapter.JsEventFired("fullScreenStop", null);
        }

        /// <summary>
        /// Has no JavascriptInterface attribute, so the page cannot reach it. It throws the given
        /// text as an exception.
        /// </summary>
        public void onError(string error)
        {
            throw new Exception(error);
        }
    }
}
