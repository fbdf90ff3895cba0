/*
 * Owner-drawn tree view that paints each node itself: a rounded gradient highlight behind the
 * selected node, a triangle icon showing expanded or collapsed state before nodes that have
 * children, and the node text. The constructor turns off the built-in lines and plus/minus signs
 * and sets OwnerDrawAll, so OnDrawNode does all the drawing. OnMouseClick does its own hit testing
 * over top-level nodes and their direct children, toggling or selecting rows.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Autodesk.Private.InfoCenter
{
    class TriangleTreeView: System.Windows.Forms.TreeView
    {
        #region Private Data Members
        /// <summary>
        /// Stops of the vertical selection gradient at 0, 25, 50 and 100 percent, blended in that
        /// order.
        /// </summary>
        private Color mTopFocusColor = Color.FromArgb( 208, 214, 227 );
        private Color m25FocusColor = Color.FromArgb( 239, 241, 253 );
        private Color m50FocusColor = Color.FromArgb( 195, 201, 217 );
        private Color mBottomFocusColor = Color.FromArgb( 239, 241, 253 );
        private Color mFocusBorderColor = Color.FromArgb( 102, 102, 102 );

        private Color mBorderColor = Color.FromArgb( 127, 157, 185 );
        private Color mBackColor = Color.FromArgb( 250, 250, 251 );
        private Font mTextFont = new Font(SystemFonts.MenuFont.Name, 9);

        /// <summary>
        /// Corner radius passed to RegionWorker for the selection outline.
        /// </summary>
        private int mRoundCornerRadius = 1;
        private int mItemHeight = 27;
        #endregion

        #region Constructors

        public TriangleTreeView()
        {
            this.ShowRootLines = false;
            this.ShowPlusMinus = false;
            this.Indent = 10;
            this.ShowLines = false;
            this.DrawMode = TreeViewDrawMode.OwnerDrawAll;
            this.ItemHeight = mItemHeight;
            this.Font = mTextFont;
            this.BackColor = mBackColor;
            this.Scrollable = true;
        }
        #endregion

        #region Drawing

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            base.OnDrawNode(e);
            Graphics g = e.Graphics;
            e.DrawDefault = false;

            // The triangle column is 16 px square; top-level text starts 16 px in, and deeper
            // levels add Level * Indent, so Level 2 with Indent 10 starts at 36 px.
            int triangleOffset = 16;
            int triangleHeight = triangleOffset;

            int nRealX = e.Bounds.X;
            if (e.Node.Level == 0)
                nRealX += triangleOffset;
            else
                nRealX += (triangleOffset) + e.Node.Level * Indent;

            int nRealY = e.Bounds.Y;
            Rectangle nodeRect = new Rectangle(nRealX, nRealY, e.Bounds.Width - nRealX, e.Bounds.Height);


            // Default text area running from the indent to the full row width; it is replaced when
            // a triangle is drawn.
            Rectangle rect = new Rectangle(nodeRect.Left, nodeRect.Top, e.Bounds.Width, nodeRect.Height);
            if (e.Node.IsSelected)
            {
                // The highlight spans the whole row rather than only the indented part, shrunk by
                // 1 px so the border stays inside the bounds.
                Rectangle ret = new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width - 1, e.Bounds.Height - 1);
                GraphicsPath shape = RegionWorker.GetRoundedRectPath(ret, mRoundCornerRadius);
                
                LinearGradientBrush back = new LinearGradientBrush(ret, mTopFocusColor, mBottomFocusColor, LinearGradientMode.Vertical);
                ColorBlend blend = new ColorBlend(4);
                blend.Colors = new Color[4];
                blend.Positions = new float[4];
                blend.Colors[0] = mTopFocusColor;
                blend.Positions[0] = 0.0f;
                blend.Colors[1] = m25FocusColor;
                blend.Positions[1] = 0.25f;
                blend.Colors[2] = m50FocusColor;
                blend.Positions[2] = 0.5f;
                blend.Colors[3] = mBottomFocusColor;
                blend.Positions[3] = 1.0f;
                back.InterpolationColors = blend;
                
                g.FillPath(back, shape);
                Pen p = new Pen(mFocusBorderColor);
                g.DrawPath(p, shape);
                p.Dispose();
                back.Dispose();
                shape.Dispose();
            }

            //draw triangle
            if (this.CheckBoxes == false && e.Node.Nodes.Count > 0)
            {
                // The triangle sits just left of the text start and is vertically centered in the
                // row; the text then starts at its right edge with the triangle's height.
                Rectangle triangleRect = new Rectangle(nodeRect.Left - triangleOffset, nodeRect.Top + ((nodeRect.Height - triangleHeight) / 2), triangleOffset, triangleHeight);
                rect = new Rectangle(triangleRect.Right, triangleRect.Top, nodeRect.Width, triangleRect.Height);

                Icon icon = null;
                if (e.Node.IsExpanded)
                {
                    icon = Autodesk.InfoCenter.LocalResources.GetObject("ICON_EXPANDED_TRIANGLE") as Icon;
                }
                else
                {
                    icon = Autodesk.InfoCenter.LocalResources.GetObject("ICON_COLLAPSED_TRIANGLE") as Icon;
                }
                g.DrawIcon(icon, triangleRect);
            }

            // Child nodes whose bounds start at Y 0 return here, after any highlight and triangle
            // but before their text is drawn.
            if (e.Node.Level > 0)
            {
                if (e.Bounds.Y == 0)
                    return;
            }

            SolidBrush b = new SolidBrush(Color.Black);
            StringFormat txtFormat = new StringFormat();
            txtFormat.LineAlignment = StringAlignment.Center;
            txtFormat.Alignment = StringAlignment.Near;

            g.DrawString(e.Node.Text, this.Font, b, rect, txtFormat);
            b.Dispose();
            txtFormat.Dispose();
        }

        /// <summary>
        /// Only top-level nodes and their direct children are tested, and the click must fall
        /// between X 2 and Width - 4. On a top-level row, X up to 20 toggles expansion and anything
        /// further right selects it. A child row is always selected. The view is repainted only
        /// when no row is hit.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Point p = new Point(e.X, e.Y);
            foreach (TreeNode n in this.Nodes)
            {
                Rectangle tmpBounds = n.Bounds;
                Rectangle rcHead = new Rectangle(tmpBounds.Left, n.Bounds.Top, n.Bounds.Width, n.Bounds.Height);

                // if selected level C
                if (p.X >= 2 && p.X <= this.Width - 4 && p.Y >= rcHead.Top && p.Y <= rcHead.Bottom)
                {
                    if (p.X <= 20)
                    {
                        if (n.IsExpanded)
                            n.Collapse();
                        else
                            n.Expand();
                    }
                    else
                        this.SelectedNode = n;
                    return;
                }

                // if selected level D
                foreach (TreeNode tn in n.Nodes)
                {
                    Rectangle tmpRect = tn.Bounds;
                    Rectangle rc = new Rectangle(tmpRect.Left, tn.Bounds.Top, tn.Bounds.Width, tn.Bounds.Height);
                    if (p.X >= 2 && p.X <= this.Width - 4 && p.Y >= rc.Top && p.Y <= rc.Bottom)
                    {
                        this.SelectedNode = tn;
                        return;
                    }
                }
            }
            this.Invalidate();
        }
        #endregion
    }
}
