/*
 * Navigation parameter carrying the URL to open in MainViewModel.
 */
namespace BrariFen.Mobile.Client.Core.ViewModels.Main
{
    public class MainViewModelNavParam
    {
        public string Url { get; set; }

        public MainViewModelNavParam()
        {
            
        }
    }
}
