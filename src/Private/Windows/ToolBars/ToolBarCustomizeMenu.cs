using Autodesk.Internal.Windows.ToolBars;
using Autodesk.Windows;
using System;
using System.Windows;
using System.Windows.Automation;

namespace Autodesk.Private.Windows.ToolBars
{
  internal class ToolBarCustomizeMenu : RibbonList
  {
    private IToolBarCustomization mSource;
    public ToolBarCustomizeMenu()
    {
      UpdateId();
    }

    #region public property Autodesk.Internal.Windows.ToolBars.IToolBarCustomization CustomizationSource

    /// <summary>
    /// Gets or sets a reference to the customization object which is used by menu.
    /// </summary>
    /// <remarks>
    /// <para>See the <see cref="Autodesk.Internal.Windows.ToolBars.IToolBarCustomization"/> interface
    /// for a description of the customization members used by this class.</para>
    /// <note type="implementnote">
    /// Normally this property is set by implementations of IQuickAccessToolBar. Implementors of
    /// Autodesk.Windows.ToolBars.IToolBar shouldn't have to worry about it.
    /// </note>
    /// </remarks>
    public IToolBarCustomization CustomizationSource
    {
      get { return mSource; }
      set
      {
        IToolBarCustomization src = value as IToolBarCustomization;
        mSource = src;
        UpdateId();
      }
    }

    #endregion
    #region public static property System.String CustomizeCommandId

    /// <summary>
    /// Returns the current comamnd id for the Customize command.
    /// </summary>
    /// <value>The current command id.</value>
    public static string CustomizeCommandId { get { return "ID_CustomizeToolbar"; } }

    #endregion

    #region public static property System.String CustomizeToolBarCommandText

    /// <summary>
    /// Returns the current command text for the Customize toolbar command.
    /// </summary>
    /// <value>The command text for the Customize toolbar command.</value>
    public static string CustomizeToolBarCommandText
    {
      get { return ComponentManager.Resources["Tb_CustomizeCommand"] as string; }
    }

    #endregion

    #region public methods

    /// <summary>
    /// Handles the Opened event, regenerates the menu items based on the data provided 
    /// by the ToolBar.
    /// </summary>
    /// <param name="e">Event args.</param>
    public void OnOpened(EventArgs e)
    {
      RebuildContent();
    }

    /// <summary>
    /// Handles the Closed event.
    /// </summary>
    /// <param name="e">Event args.</param>
    public void OnClosed(EventArgs e)
    {
      // NOTE: don't clear items until next Opened, otherwise Automation 
      // can't get any information about the items
    }

    #endregion
    #region private methods

    private void RebuildContent()
    {
      Items.Clear();
      if (mSource == null)
      {
        return;
      }

      RibbonItemCollection customVisItems = mSource.CustomizeVisibilityItems;
      if ((customVisItems != null) && (customVisItems.Count > 0))
      {
        foreach (RibbonItem source in customVisItems)
        {
          ToolbarCustomizeItem menuItem = new ToolbarCustomizeItem(source);
          Items.Add(menuItem);
        }
      }

      if ((Items.Count > 0)
        && (mSource.HasCustomizeCommand || (mSource.CustomizeCommands.Count > 0)))
      {
        RibbonSeparator sep = new RibbonSeparator();
        sep.SeparatorStyle = RibbonSeparatorStyle.Line;
        Items.Add(sep);
      }

      if (mSource.HasCustomizeCommand)
      {
        RibbonMenuItem customizeCommand = new RibbonMenuItem();
        if (mSource.CustomizeCommand != null)
        {
          customizeCommand.CopyFrom(mSource.CustomizeCommand);
        }
        else
        {
          customizeCommand.Id = CustomizeCommandId;
        }
        if (string.IsNullOrEmpty(customizeCommand.Text))
        {
          customizeCommand.Text = CustomizeToolBarCommandText;
        }
        customizeCommand.Tag = this;

        Items.Add(customizeCommand);
      }

      var customizeCommands = mSource.CustomizeCommands;
      if (customizeCommands.Count > 0)
      {
        foreach (var item in customizeCommands)
        {
          var cmdItem = item as RibbonCommandItem;
          if (cmdItem != null)
          {
            var cmd = new RibbonMenuItem();
            cmd.CopyFrom(cmdItem);
            cmd.Tag = this;
            Items.Add(cmd);
          }
        }
      }
      if (Items.Count > 0)
      {
        Current = Items[0];
      }
    }

    private void UpdateId()
    {
      if (mSource != null && !string.IsNullOrEmpty(mSource.CustomizeCaption))
      {
        this.Id = string.Format("{0}_{1}",
                    "ID_ToolBarCustomizeMenu", mSource.CustomizeCaption);
      }
      else
      {
        this.Id = "ID_ToolBarCustomizeMenu";
      }
    }

    #endregion
  }
}
