/*
 * Holds the program's settings on the .NET ApplicationSettingsBase. UserID and Dummy are per-user
 * and writable. SvrBaseUri, CStarLisUri, LicFromWarnInterval, LicFileNameODP and
 * ImageChangeInterval are read-only application settings, and each falls back to the default in
 * its attribute. Every value comes back as a string, so a caller must parse numbers such as "30"
 * and "5".
 */
using System.Configuration;

namespace CoLISTools.Properties
{
  /// <summary>
  /// アプリケーション設定（ユーザ設定は user.config、アプリケーション設定は App.config）
  /// </summary>
  internal sealed class Settings : ApplicationSettingsBase
  {
    /// <summary>
    /// Synchronized wraps the one shared instance so that Default can be used from several threads.
    /// </summary>
    private static Settings defaultInstance = (Settings)Synchronized(new Settings());

    public static Settings Default
    {
      get { return defaultInstance; }
    }

    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string UserID
    {
      get { return (string)this["UserID"]; }
      set { this["UserID"] = value; }
    }

    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string Dummy
    {
      get { return (string)this["Dummy"]; }
      set { this["Dummy"] = value; }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("http://localhost:58080/")]
    public string SvrBaseUri
    {
      get { return (string)this["SvrBaseUri"]; }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("http://localhost:58080/")]
    public string CStarLisUri
    {
      get { return (string)this["CStarLisUri"]; }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("30")]
    public string LicFromWarnInterval
    {
      get { return (string)this["LicFromWarnInterval"]; }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("ODPLicense.lic")]
    public string LicFileNameODP
    {
      get { return (string)this["LicFileNameODP"]; }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("5")]
    public string ImageChangeInterval
    {
      get { return (string)this["ImageChangeInterval"]; }
    }
  }
}
