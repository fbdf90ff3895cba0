/*
 * Declares what a toolbar exposes for its customization menu: caption, placement, items whose
 * visibility users toggle, an optional customize command, and whether users control its content.
 */
using Autodesk.Windows;

namespace Autodesk.Internal.Windows.ToolBars {
  [PublicApi]
  public interface IToolBarCustomization {
    ToolBarPopupPlacementMode CustomizeMenuPlacement { get; }

    string CustomizeCaption { get; }

    RibbonItemCollection CustomizeVisibilityItems { get; }

    bool AreCustomizeVisiblityItemPositionsFixed { get; }

    bool HasCustomizeCommand { get; }

    RibbonCommandItem CustomizeCommand { get; }

    bool CanUserControlContent { get; }

    RibbonItemCollection CustomizeCommands { get; }
  }
}
