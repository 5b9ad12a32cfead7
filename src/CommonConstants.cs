namespace CoLISTools
{
  /// <summary>
  /// 共通定数クラス
  /// </summary>
  public static class CommonConstants
  {
    // ライセンス種別
    public const string LICENSETYPE_ODL = "ODL";
    public const string LICENSETYPE_3DA = "3DA";

    /// <summary>
    /// Web API paths, relative to Settings.SvrBaseUri
    /// </summary>
    public static class WebApi
    {
      public const string GETINFOLIST = "api/info/list";
      public const string GETODPLIST = "api/odp/list";
      public const string REQUESTODPLIC = "api/odp/license/request";
      public const string GETODPLICFILE = "api/odp/license/file";
    }

    /// <summary>
    /// Keys of appDataTbl
    /// </summary>
    public static class AppDataKey
    {
      public const string INFOLATESTUPDDATE = "InfoLatestUpdDate";
      public const string TKTINFOLATESTUPDDATE = "TktInfoLatestUpdDate";
    }
  }
}
