/*
 * Contract for reading configuration properties and the app's id, version and bundle version.
 */
namespace BrariFen.Mobile.Client.Core.Configuration
{
  public interface IPropertyReader
  {
    string GetProperty(string name);

    string GetAppId();

    string GetAppVersion();

    string GetBundleVersion();
  }
}
