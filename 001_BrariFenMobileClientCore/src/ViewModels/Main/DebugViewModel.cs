/*
 * Fills the diagnostics list when its command runs. It first adds rows for the app version, three
 * configured properties and the session's sign-in state, id, language and login method, then adds
 * one row once the network check completes. The interaction is raised after each batch so the view
 * can redraw the list. Data is never cleared, so running the command again appends a second set of
 * rows.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariFen.Mobile.Client.Core.Configuration;
using BrariFen.Mobile.Client.Core.Service;
using BrariFen.Mobile.Client.Core.ViewData;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace BrariFen.Mobile.Client.Core.ViewModels.Main
{
    /// <summary>
    /// The diagnostics screen: the app's version and configured addresses, the session, and
    /// whether the server answers, one row each.
    /// </summary>
    public class DebugViewModel : BaseViewModel
    {
        IPropertyReader _propertyReader;
        INetworkService _networkService;
        /// <summary>
        /// Carries no payload; it only signals that Data has grown.
        /// </summary>
        public IMvxInteraction MessageInteraction => _messageInteraction;
        MvxInteraction _messageInteraction = new MvxInteraction();

        public List<DebugData> Data { get; } = new List<DebugData>();

        public MvxAsyncCommand CreateActivityCommand { get; }

        public DebugViewModel(IPropertyReader propertyReader, INetworkService networkService)
        {
            _propertyReader = propertyReader;
            _networkService = networkService;
            CreateActivityCommand = new MvxAsyncCommand(OnCreateActivityCommand);
        }

        private async Task OnCreateActivityCommand()
        {
            Add("App version", _propertyReader.GetAppVersion());
            // Each key is both the row heading and the name of the property read.
            foreach (var key in new[] { "BaseUrl", "OutageUrl", "MessengerBaseUrl" })
                Add(key, _propertyReader.GetProperty(key));
            Add("Signed in", AppSession.IsAuthenticated.ToString());
            Add("Secure id", AppSession.SecureId);
            Add("Language", AppSession.Data.Language);
            // The login method's enum name is used as the text key.
            Add("Login method", TextSource.GetText(AppSession.Data.LoginMethod.ToString()));
            _messageInteraction.Raise();

            // The network check waits for the server, so its row follows once it answers.
            var network = await _networkService.Check();
            // Trim removes the stray space when Status or Url is empty or null; for example,
            // status "OK" with a null Url gives "OK".
            Add("Network", (network.Status + " " + network.Url).Trim());
            _messageInteraction.Raise();
        }

        private void Add(string heading, string subHeading)
        {
            Data.Add(new DebugData { Heading = heading, SubHeading = subHeading });
        }
    }
}
