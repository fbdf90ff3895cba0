namespace Autodesk.Private.InfoCenter {
    partial class InfoCenterSettingsDlg {

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                foreach (System.Windows.Forms.Control x in Controls) {
                    x.Dispose();
                }
                mInstance = null;
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfoCenterSettingsDlg));
            this.mTreeView = new Autodesk.Private.InfoCenter.TriangleTreeView();
            this.mOkButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mHelpButton = new System.Windows.Forms.Button();
            this.mContainerPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.mBtnContainer = new System.Windows.Forms.FlowLayoutPanel();
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.mContainerPanel.SuspendLayout();
            this.mBtnContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // mTreeView
            // 
            resources.ApplyResources(this.mTreeView, "mTreeView");
            this.mTreeView.Name = "mTreeView";
            this.mTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(ChangeSelectedTreeItem);
            // 
            // mOkButton
            // 
            resources.ApplyResources(this.mOkButton, "mOkButton");
            this.mOkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOkButton.Name = "mOkButton";
            this.mOkButton.Click += new System.EventHandler(this.ButtonOkClicked);
            // 
            // mCancelButton
            // 
            resources.ApplyResources(this.mCancelButton, "mCancelButton");
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.Click += new System.EventHandler(this.ButtonCancelClicked);
            // 
            // mHelpButton
            // 
            resources.ApplyResources(this.mHelpButton, "mHelpButton");
            this.mHelpButton.Name = "mHelpButton";
            this.mHelpButton.Click += new System.EventHandler(this.ButtonHelpClicked);
            // 
            // mContainerPanel
            // 
            resources.ApplyResources(this.mContainerPanel, "mContainerPanel");
            this.mContainerPanel.Controls.Add(this.mTreeView);
            this.mContainerPanel.Name = "mContainerPanel";
            // 
            // mBtnContainer
            // 
            this.mBtnContainer.Controls.Add(this.mHelpButton);
            this.mBtnContainer.Controls.Add(this.mCancelButton);
            this.mBtnContainer.Controls.Add(this.mOkButton);
            resources.ApplyResources(this.mBtnContainer, "mBtnContainer");
            this.mBtnContainer.Name = "mBtnContainer";
            // 
            // InfoCenterSettingsDlg
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.mBtnContainer);
            this.Controls.Add(this.mContainerPanel);
            this.AcceptButton = this.mOkButton;
            this.CancelButton = this.mCancelButton;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoCenterSettingsDlg";
            this.ShowInTaskbar = false;
            this.mContainerPanel.ResumeLayout(false);
            this.mBtnContainer.ResumeLayout(false);
            this.mBtnContainer.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
