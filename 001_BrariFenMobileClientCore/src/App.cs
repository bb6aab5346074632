/*
 * Configures the MvvmCross application. It registers every creatable type whose name ends in
 * Service or Proxy as a lazily created singleton under its interfaces, then installs a custom
 * start that opens the main view model. When the platform supplies a start hint, its string form
 * becomes the Url navigation parameter; otherwise the main view model opens with no parameter.
 */
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Threading.Tasks;

namespace BrariFen.Mobile.Client.Core
{
    public class App : MvvmCross.ViewModels.MvxApplication
    {
        public override void Initialize()
        {


            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            CreatableTypes()
                .EndingWith("Proxy")
                .AsInterfaces()
                .RegisterAsLazySingleton();


            RegisterCustomAppStart<AppStart>();


        }
    }
    public class AppStart : MvxAppStart
    {
        private MvvmCross.Logging.IMvxLog _log;

        public AppStart(IMvxApplication application,
                        IMvxNavigationService navigationService, MvvmCross.Logging.IMvxLog log)
            : base(application, navigationService)
        {
            _log = log;
        }

        protected override async Task NavigateToFirstViewModel(object hint = null)
        {
            _log.Info("NavigateToFirstViewModel with hint");
            // Any non-null hint is accepted, whatever its type; only its ToString result is passed
            // on.
            if (hint != null)
            {
                var url = hint.ToString();
                _log.Info("NavigateToFirstViewModel hint is " + url);
                await NavigationService.Navigate<ViewModels.Main.MainViewModel, ViewModels.Main.MainViewModelNavParam>(new ViewModels.Main.MainViewModelNavParam() { Url = url });
            }
            else
            {
                _log.Info("NavigateToFirstViewModel hint is null");
                await NavigationService.Navigate<ViewModels.Main.MainViewModel>();
            }

        }
    }
}
