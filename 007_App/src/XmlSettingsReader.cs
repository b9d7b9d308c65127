/*
 * Registers network credentials with PermissionChecker, either from a user name and password read
 * from two attributes of an XML element or from a given credential and target.
 */
using System;
using System.Xml;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Webkit;
using nornedex.General.Utilities;

namespace App {

  public class XmlSettingsReader {

    public XmlSettingsReader() {
    }

    public static void RegisterFromElement(XmlElement element) {
      String userName=element.GetAttribute(StringDecoder.DecodeString(2259));
      String password=element.GetAttribute(StringDecoder.DecodeString(2290));
      // GetAttribute returns an empty string for a missing attribute, so an element lacking either
      // value registers nothing.
      if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password)) {
        System.Net.NetworkCredential credentials=new System.Net.NetworkCredential(userName,password);
        // Registration from an element always passes a null target.
        PermissionChecker.Register(credentials,null);
      }
    }

    public static void Register(System.Net.NetworkCredential credentials, string target) {
      PermissionChecker.Register(credentials,target);
    }

  }

}
