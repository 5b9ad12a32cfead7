/*
 * Stand-in for the licence web portal, which cannot be had here: a small HttpListener program
 * bound to localhost that serves the four CommonConstants.WebApi paths from an XML data file
 * (users, their tickets and the news). The portal issues licences, so this stand-in ALWAYS
 * refuses the licence request and the licence file download.
 * Usage: mono Portal.exe <data file> [prefix, default Settings.SvrBaseUri]
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml.Linq;
using CoLISTools;
using CoLISTools.Properties;

namespace Portal
{
  public static class Program
  {
    public static void Main(string[] args)
    {
      XDocument data = XDocument.Load(args[0]);
      string prefix = args.Length > 1 ? args[1] : Settings.Default.SvrBaseUri;
      string basePath = new Uri(prefix).AbsolutePath;

      HttpListener listener = new HttpListener();
      listener.Prefixes.Add(prefix);
      listener.Start();
      Console.WriteLine("Portal stand-in listening on " + prefix);
      while (true)
      {
        HttpListenerContext context = listener.GetContext();
        try
        {
          Serve(data, context.Request.Url.AbsolutePath.Substring(basePath.Length), context);
        }
        catch (Exception e)
        {
          Console.WriteLine(e);
          context.Response.StatusCode = 500;
        }
        context.Response.Close();
      }
    }

    private static void Serve(XDocument data, string path, HttpListenerContext context)
    {
      HttpListenerRequest request = context.Request;
      XElement response = new XElement("response", new XElement("status", "0"));

      if (path == CommonConstants.WebApi.GETINFOLIST)
      {
        response.Add(data.Root.Elements("info"));
        Reply(context, response);
        return;
      }
      if (path != CommonConstants.WebApi.GETODPLIST && path != CommonConstants.WebApi.REQUESTODPLIC &&
          path != CommonConstants.WebApi.GETODPLICFILE)
      {
        context.Response.StatusCode = 404;
        return;
      }

      XElement user = FindUser(data, request.Headers["Authorization"]);
      if (user == null)
      {
        context.Response.StatusCode = 401;
        return;
      }

      if (path == CommonConstants.WebApi.GETODPLIST)
      {
        string[] types = request.QueryString.GetValues("licenseType") ?? new string[0];
        response.Add(user.Elements("tickets").Where(t => types.Contains((string)t.Element("license_type"))));
      }
      else if (path == CommonConstants.WebApi.REQUESTODPLIC)
      {
        XDocument licRequest;
        using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
        {
          licRequest = XDocument.Parse(reader.ReadToEnd());
        }
        response.Element("status").Value = "1";
        foreach (XElement detail in licRequest.Root.Elements("detail"))
        {
          response.Add(new XElement("error", "purchase " + (string)detail.Element("purchase_id") + ": no license is issued here"));
        }
      }
      else
      {
        response.Element("status").Value = "1";
        response.Add(new XElement("message", "No license file is issued here for " + request.QueryString["pci"] + "."));
      }
      Reply(context, response);
    }

    /// <summary>
    /// The user named by a Basic header whose ID and password were each URL-encoded before Base64.
    /// </summary>
    private static XElement FindUser(XDocument data, string authorization)
    {
      if (authorization == null || !authorization.StartsWith("Basic "))
      {
        return null;
      }
      string[] idPassword = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(':');
      if (idPassword.Length != 2)
      {
        return null;
      }
      return data.Root.Elements("user").FirstOrDefault(u =>
        (string)u.Attribute("id") == HttpUtility.UrlDecode(idPassword[0]) &&
        (string)u.Attribute("password") == HttpUtility.UrlDecode(idPassword[1]));
    }

    private static void Reply(HttpListenerContext context, XElement response)
    {
      byte[] body = Encoding.UTF8.GetBytes(new XDocument(new XDeclaration("1.0", "utf-8", "yes"), response).ToString());
      context.Response.ContentType = "application/xml; charset=utf-8";
      context.Response.OutputStream.Write(body, 0, body.Length);
    }
  }
}
