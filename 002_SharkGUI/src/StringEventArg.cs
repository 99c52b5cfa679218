/*
 * Read-only event data classes that each keep values set once in their constructor: a string, an
 * int, a double, or a screen rectangle with two flags.
 */
using System;

namespace SharkGUI
{
  public class StringEventArgs : EventArgs
  {
    private string text;

    public StringEventArgs(string text)
    {
      this.text = text;
    }

    public string Text
    {
      get { return text; }
    }
  }

  public class IntEventArgs : EventArgs
  {
    private int val;

    public IntEventArgs(int val)
    {
      this.val = val;
    }

    public int Value
    {
      get { return val; }
    }
  }

  public class DoubleEventArgs : EventArgs
  {
    private double val;

    public DoubleEventArgs(double val)
    {
      this.val = val;
    }

    public double Value
    {
      get { return val; }
    }
  }


  public class ScreenEventArgs : EventArgs
  {
    /// <summary>
    /// The only constructor overwrites these initial values, so a reader never sees them.
    /// </summary>
    private System.Drawing.Rectangle area = new System.Drawing.Rectangle();
    private bool usb = false;
    private bool cal = false;

    /// <summary>
    /// Inside this constructor, the parameters isUSB and isCal hide the properties of the same
    /// names, so the right-hand sides read the arguments.
    /// </summary>
    public ScreenEventArgs( System.Drawing.Rectangle area, bool isUSB, bool isCal)
    {
      this.area = area;
      this.usb = isUSB;
      this.cal = isCal;
    }

    public System.Drawing.Rectangle Area
    {
      get { return area; }
    }

    public bool isUSB
    {
      get { return usb; }
    }
    public bool isCal
    {
      get { return cal; }
    }

  }

}
