/*
 * Lists two layout choices: Login defaults to 0 and TwoFactor to 1.
 */
namespace BrariFen.Mobile.Client.Droid.Views.Main
{
    public enum Layouts
    {
        Login,
        TwoFactor
    }
}
