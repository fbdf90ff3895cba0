using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Autodesk.Windows
{
  /// <summary>
  /// Ribbon Theme.
  /// </summary>
  // Summary:
  //     Represents a ribbon theme.
  public class RibbonTheme : DependencyObject
  {
    /// <summary>
    /// Initializes an empty instance of RibbonTheme.
    /// </summary>
    public RibbonTheme()
    {
    }

    /// <summary>
    /// Initializes a RibbonTheme instance with a name.
    /// </summary>
    /// <param name="sName">The theme name.</param>
    public RibbonTheme(string sName)
    {
      Name = sName;
    }

    /// <summary>
    /// Gets or sets the name of the theme.
    /// </summary>
    [System.ComponentModel.DefaultValue(null)]
    public string Name
    {
      get
      {
        return (string)GetValue(NameProperty);
      }
      set
      {
        SetValue(NameProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets the Border of a ribbon tab bar.
    /// </summary>
    [System.ComponentModel.DefaultValue(null)]
    public Brush TabBarBorder
    {
      get
      {
        return (Brush)GetValue(TabBarBorderProperty);
      }
      set
      {
        SetValue(TabBarBorderProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets the background of a ribbon tab bar.
    /// </summary>
    [System.ComponentModel.DefaultValue(null)]
    public GradientBrush TabBarBackground
    {
      get
      {
        return (GradientBrush)GetValue(TabBarBackgroundProperty);
      }
      set
      {
        SetValue(TabBarBackgroundProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets the foreground of ribbon tab headers.
    /// </summary>
    [System.ComponentModel.DefaultValue(null)]
    public Brush TabHeaderForeground
    {
      get
      {
        return (Brush)GetValue(TabHeaderForegroundProperty);
      }
      set
      {
        SetValue(TabHeaderForegroundProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets the foreground of the selected ribbon tab header.
    /// </summary>
    [System.ComponentModel.DefaultValue(null)]
    public Brush SelectedTabHeaderForeground
    {
      get
      {
        return (Brush)GetValue(SelectedTabHeaderForegroundProperty);
      }
      set
      {
        SetValue(SelectedTabHeaderForegroundProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets the background of the selected ribbon tab header.
    /// </summary>
    [System.ComponentModel.DefaultValue(null)]
    public GradientBrush SelectedTabHeaderBackground
    {
      get
      {
        return (GradientBrush)GetValue(SelectedTabHeaderBackgroundProperty);
      }
      set
      {
        SetValue(SelectedTabHeaderBackgroundProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets background of the rolled over ribbon tab header.
    /// </summary>
    [System.ComponentModel.DefaultValue(null)]
    public GradientBrush RolloverTabHeaderBackground
    {
      get
      {
        return (GradientBrush)GetValue(RolloverTabHeaderBackgroundProperty);
      }
      set
      {
        SetValue(RolloverTabHeaderBackgroundProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets the background of a ribbon panel bar.
    /// </summary>
    [System.ComponentModel.DefaultValue(null)]
    public Brush PanelBarBackground
    {
      get
      {
        return (Brush)GetValue(PanelBarBackgroundProperty);
      }
      set
      {
        SetValue(PanelBarBackgroundProperty, value);
      }
    }

    //
    //Properties used to apply the skin to the ribbon.
    //
    /// <summary>
    /// Identifies the Name dependency property.
    /// </summary>
    public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name",
                                                                                         typeof(string),
                                                                                         typeof(RibbonTheme),
                                                                                         new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Identifies the TabBarBorder dependency property.
    /// </summary>
    public static readonly DependencyProperty TabBarBorderProperty = DependencyProperty.Register("TabBarBorder",
                                                                                         typeof(Brush),
                                                                                         typeof(RibbonTheme),
                                                                                         new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    //Tab bar background color
    /// <summary>
    /// Identifies the TabBarBackground dependency property.
    /// </summary>
    public static readonly DependencyProperty TabBarBackgroundProperty = DependencyProperty.Register("TabBarBackground",
                                                                                         typeof(GradientBrush),
                                                                                         typeof(RibbonTheme),
                                                                                         new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    //Tab header foreground brush
    /// <summary>
    /// Identifies the TabHeaderForeground dependency property.
    /// </summary>
    public static readonly DependencyProperty TabHeaderForegroundProperty = DependencyProperty.Register("TabHeaderForeground",
                                                                                             typeof(Brush),
                                                                                             typeof(RibbonTheme),
                                                                                             new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    //Selected Tab header foreground brush
    /// <summary>
    /// Identifies the SelectedTabHeaderForeground dependency property.
    /// </summary>
    public static readonly DependencyProperty SelectedTabHeaderForegroundProperty = DependencyProperty.Register("SelectedTabHeaderForeground",
                                                                                         typeof(Brush),
                                                                                         typeof(RibbonTheme),
                                                                                         new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    //Tab header background color
    /// <summary>
    /// Identifies the SelectedTabHeaderBackground dependency property.
    /// </summary>
    public static readonly DependencyProperty SelectedTabHeaderBackgroundProperty = DependencyProperty.Register("SelectedTabHeaderBackground",
                                                                                         typeof(GradientBrush),
                                                                                         typeof(RibbonTheme),
                                                                                         new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    //Tab header rollover background gradient
    /// <summary>
    /// Identifies the RolloverTabHeaderBackground dependency property.
    /// </summary>
    public static readonly DependencyProperty RolloverTabHeaderBackgroundProperty = DependencyProperty.Register("RolloverTabHeaderBackground",
                                                                                         typeof(GradientBrush),
                                                                                         typeof(RibbonTheme),
                                                                                         new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    //Panel bar background
    /// <summary>
    /// Identifies the PanelBarBackground dependency property.
    /// </summary>
    public static readonly DependencyProperty PanelBarBackgroundProperty = DependencyProperty.Register("PanelBarBackground",
                                                                                         typeof(Brush),
                                                                                         typeof(RibbonTheme),
                                                                                         new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
  }

  /// <summary>
  /// A Ribbon theme dictionary.
  /// </summary>
  public class RibbonThemeDictionary : Dictionary<string, RibbonTheme>
  {
    /// <summary>
    /// Initializes an new instance of RibbonThemeDictionary class.
    /// </summary>
    public RibbonThemeDictionary()
        : base(StringComparer.OrdinalIgnoreCase)
    {
    }

  }
}
