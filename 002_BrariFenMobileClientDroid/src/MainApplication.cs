/*
 * Android application class that hands startup to MvvmCross with Setup and App, built
 * non-debuggable, hardware-accelerated and with a large heap.
 */
using System;

using Android.App;
using Android.Runtime;
using BrariFen.Mobile.Client.Core;
using MvvmCross.Platforms.Android.Views;

namespace BrariFen.Mobile.Client.Droid
{
    [Application(Debuggable = false, HardwareAccelerated = true, LargeHeap = true)]
    public class MainApplication : MvxAndroidApplication<Setup, App>
    {
        public MainApplication(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}
