/*
 * Builds the Android application object directly and runs its OnCreate, then checks that the
 * MvvmCross IoC container resolves the property reader, the app service and each proxy. It also
 * checks that the base URL and default language come out as expected. Static state is reset first
 * so the setup runs as on a first start.
 */
using System;
using System.IO;
using Android.Runtime;
using BrariFen.Mobile.Client.Core.Configuration;
using BrariFen.Mobile.Client.Core.Proxy;
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Droid;
using MvvmCross;
using MvvmCross.Platforms.Android.Core;
using Xunit;

namespace BrariFen.Mobile.Client.Tests
{
    public class AppWiringTests
    {
        [Fact]
        public void SetupRunsToItsEndWithTheShippedManifest()
        {
            // Points XDG_DATA_HOME at a new temporary folder named by a GUID, so the run starts
            // with no stored data from other runs.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "brarifen-tests", Guid.NewGuid().ToString("N")));
            Android.Content.PM.PackageManager.ManifestPath = null;
            // The MvvmCross setup singleton, the session data and the API-started flag are all
            // static, so they are cleared here before setup runs again.
            MvxAndroidSetupSingleton.Reset();
            AppSession.Data = new AppSessionData();
            AppSession.ApiStarted = false;

            // IntPtr.Zero with DoNotTransfer builds the application without a native handle.
            // OnCreate has finished its setup by the time the resolves below run.
            new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();

            Assert.Equal("http://localhost:5080/", Mvx.IoCProvider.Resolve<IPropertyReader>().GetProperty("BaseUrl"));
            Assert.Equal("en-US", AppSession.Data.Language);
            Assert.NotNull(Mvx.IoCProvider.Resolve<IManageAppService>());
            Assert.NotNull(Mvx.IoCProvider.Resolve<ApiProxy>());
            Assert.NotNull(Mvx.IoCProvider.Resolve<MessengerProxy>());
            Assert.NotNull(Mvx.IoCProvider.Resolve<OutageProxy>());
            Assert.NotNull(Mvx.IoCProvider.Resolve<ResponsibleGamingProxy>());
        }
    }
}
