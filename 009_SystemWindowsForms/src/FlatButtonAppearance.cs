/*
 * Stores the appearance settings of a flat-style button: border color and width, and back colors
 * for the checked, mouse-down and mouse-over states. Each property reads or writes its backing
 * field directly, with no checks and no events. One shared static instance, created when the type
 * is first initialized, is returned by Dummy.
 */
using System.Drawing;

namespace System.Windows.Forms
{
  /// <summary>
  /// FlatButtonAppearance
  /// </summary>
  public class FlatButtonAppearance
  {
    /// <summary>
    /// Until set, the Color fields hold default(Color), which is Color.Empty, and the border size
    /// holds 0.
    /// </summary>
    private Color _borderColor;
    private int _borderSize;
    private Color _checkedBackColor;
    private Color _mouseDownBackColor;
    private Color _mouseOverBackColor;

    // ---------------------------------------------------------------------
    // Properties
    // ---------------------------------------------------------------------

    /// <summary>
    /// BorderColor
    /// </summary>
    public Color BorderColor
    {
      get
      {
        // return
        return _borderColor;
      }
      set
      {
        _borderColor = value;
      }
    }

    /// <summary>
    /// BorderSize
    /// </summary>
    public int BorderSize {
        
        get {
        
            return _borderSize;
        }
        // Any int is stored as given, including zero or negative values.
        set {
        
            _borderSize = value;
        }
    }

    /// <summary>
    /// CheckedBackColor
    /// </summary>
    public Color CheckedBackColor {
        
        get {
        
            return _checkedBackColor;
        }
        set {
        
            _checkedBackColor = value;
        }
    }

    /// <summary>
    /// MouseDownBackColor
    /// </summary>
    public Color MouseDownBackColor {
        
        get {
        
            return _mouseDownBackColor;
        }
        set {
        
            _mouseDownBackColor = value;
        }
    }

    /// <summary>
    /// MouseOverBackColor
    /// </summary>
    public Color MouseOverBackColor {
        
        get {
        
            return _mouseOverBackColor;
        }
        
        set {
        
            _mouseOverBackColor = value;
        }
    }

    /// <summary>
    /// Dummy
    /// </summary>
    public static FlatButtonAppearance Dummy {
        
        // Returns the same object on every call, so a change made through one reference is seen by
        // every caller of Dummy.
        get {
        
            return _Dummy;
        }
    }

    // ---------------------------------------------------------------------
    // Internals
    // ---------------------------------------------------------------------

    static FlatButtonAppearance _Dummy = new FlatButtonAppearance();

    // ---------------------------------------------------------------------
    // Constructor
    // ---------------------------------------------------------------------

    public FlatButtonAppearance() {}
  }
}
