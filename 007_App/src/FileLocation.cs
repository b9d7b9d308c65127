/*
 * Holds a file's label, directory, base name and file name, and joins the directory and file name
 * into a single path.
 */
using System;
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
  public struct FileLocation {

    public string Label;
    public string Directory;
    public string BaseName;
    public string FileName;

    /// <summary>
    /// Leaves FileName null, so it must be set before FullPath is read.
    /// </summary>
    public FileLocation(string label, string directory, string baseName) : this(label, directory, baseName, null) {
    }

    public FileLocation(string label, string directory, string baseName, string fileName) {
      Label=label;
      Directory=directory;
      BaseName=baseName;
      FileName=fileName;
    }

    public string FullPath {
    get {
      System.Text.StringBuilder path=new System.Text.StringBuilder(Directory);
      // A separator is added only when neither side has one at the join: "/data" and "a.txt" give
      // "/data/a.txt", and "/data/" and "a.txt" give the same.
      if (!Directory.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !FileName.StartsWith(System.IO.Path.DirectorySeparatorChar.ToString())) {
        path.Append(System.IO.Path.DirectorySeparatorChar);
      }
      path.Append(FileName);
      return path.ToString();
    } 
    }

  }

}
