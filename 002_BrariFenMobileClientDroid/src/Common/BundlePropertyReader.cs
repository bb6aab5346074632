/*
 * Reads app configuration from the application's manifest meta-data and reports the app id,
 * assembly version and package version code. The MvvmCross Android globals and the meta-data
 * bundle are fetched on first use and cached, while package info is read once in the constructor,
 * so IMvxAndroidGlobals must already be registered in the IoC container when an instance is built.
 */
using System;
using Android.OS;
using BrariFen.Mobile.Client.Core.Configuration;
using MvvmCross;
using MvvmCross.Platforms.Android;
using System.Reflection;
using Android.Content.PM;

namespace BrariFen.Mobile.Client.Droid.Common
{
    public class BundlePropertyReader : IPropertyReader
    {
        private IMvxAndroidGlobals _androidGlobals;




        private Bundle _meta;
        private PackageInfo _pckgInfo;

        public BundlePropertyReader()
        {
            // Touching AndroidGlobals here resolves and caches the globals, so later members reuse
            // the same instance.
            _pckgInfo = AndroidGlobals.ApplicationContext.PackageManager.GetPackageInfo(AndroidGlobals.ApplicationContext.PackageName, 0);
        }

        public Bundle Meta
        {
            get
            {
                // The PackageManager query runs once, and later calls reuse the cached bundle.
                if (_meta is null)
                    _meta = AndroidGlobals.ApplicationContext.PackageManager.GetApplicationInfo(AndroidGlobals.ApplicationContext.PackageName, PackageInfoFlags.MetaData).MetaData;
                return _meta;
            }
        }


        public IMvxAndroidGlobals AndroidGlobals
        {
            get
            {
                _androidGlobals = _androidGlobals ?? Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
                return _androidGlobals;
            }
        }



        /// <summary>
        /// Any stored value is turned into text with ToString, so an integer entry of 5 returns
        /// "5". A missing key gives null.
        /// </summary>
        public string GetProperty(string name)
        {

            if (Meta.ContainsKey(name))
            {
                return Meta.Get(name).ToString();
            }

            return null;
        }

        public string GetAppId()
        {
            // Underscores become hyphens, so a package named "com.my_app" gives "com.my-app".
            return AndroidGlobals.ApplicationContext.PackageName.Replace("_", "-");
        }
        public string GetAppVersion()
        {
            System.Version version = Assembly.GetExecutingAssembly().GetName().Version;
            return $"{version.Major}.{version.Minor}.{version.Build}";
        }

        public string GetBundleVersion()
        {
            // The version code comes from the package info read in the constructor.
            return _pckgInfo.VersionCode.ToString();
        }
    }
}
