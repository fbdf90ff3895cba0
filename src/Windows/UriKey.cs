/*
 * A mutable holder pairing a Uri with a string key; the constructor routes through the property
 * setters, which store values as given, null included, without validation or notification.
 */
using System;
using Autodesk.Windows;
namespace Autodesk.Windows
{
  [InternalUseOnly]
  public class UriKey
  {
    private Uri mUri;
    private string msKey;

    [InternalUseOnly]
    public UriKey(Uri uri, string key)
    {
      this.Uri = uri;
      this.Key = key;
    }

    [InternalUseOnly]
    public Uri Uri
    {
      get
      {
        return this.mUri;
      }
      set
      {
        this.mUri = value;
      }
    }

    [InternalUseOnly]
    public string Key
    {
      get
      {
        return this.msKey;
      }
      set
      {
        this.msKey = value;
      }
    }
  }
}
