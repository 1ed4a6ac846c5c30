namespace BN_GIS
{
    partial class BNDockWinCtl
    {
        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BNDockWinCtl));
            this.picBN = new System.Windows.Forms.PictureBox();
            this.treeBN = new System.Windows.Forms.TreeView();
            this.mnuBN = new System.Windows.Forms.ContextMenu();
            this.grpBN = new System.Windows.Forms.GroupBox();
            this.imgsBN = new System.Windows.Forms.ImageList(this.components);

            ((System.ComponentModel.ISupportInitialize)(this.picBN)).BeginInit();
            this.grpBN.SuspendLayout();
            this.SuspendLayout();
            // 
            // picBN
            // 
            this.picBN.Dock = System.Windows.Forms.DockStyle.Top;
            this.picBN.Image = ((System.Drawing.Image)(resources.GetObject("picBN.Image")));
            this.picBN.InitialImage = null;
            this.picBN.Location = new System.Drawing.Point(3, 18);
            this.picBN.Name = "picBN";
            this.picBN.Size = new System.Drawing.Size(338, 126);
            this.picBN.TabIndex = 3;
            this.picBN.TabStop = false;
            // 
            // treeBN
            // 
            this.treeBN.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeBN.ContextMenu = this.mnuBN;
            this.treeBN.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeBN.ImageIndex = 0;
            this.treeBN.ImageList = this.imgsBN;
            this.treeBN.Location = new System.Drawing.Point(3, 144);
            this.treeBN.Name = "treeBN";
            this.treeBN.SelectedImageIndex = 0;
            this.treeBN.Size = new System.Drawing.Size(338, 231);
            this.treeBN.TabIndex = 4;
            this.treeBN.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeBN_MouseDown);
            this.mnuBN.Popup += new System.EventHandler(this.mnuBN_Popup);
            //
            // grpBN
            //
            this.grpBN.Controls.Add(this.treeBN);
            this.grpBN.Controls.Add(this.picBN);
            this.grpBN.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpBN.Location = new System.Drawing.Point(0, 0);
            this.grpBN.Name = "grpBN";
            this.grpBN.Size = new System.Drawing.Size(344, 378);
            this.grpBN.TabIndex = 5;
            this.grpBN.TabStop = false;
            this.grpBN.Text = "Untitled";
            //
            // imgsBN
            //
            this.imgsBN.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgsBN.ImageStream")));
            this.imgsBN.TransparentColor = System.Drawing.Color.Transparent;
            this.imgsBN.Images.SetKeyName(0, "layers_sparkle.bmp");
            this.imgsBN.Images.SetKeyName(1, "layer_node.bmp");
            this.imgsBN.Images.SetKeyName(2, "table_node.bmp");
            // 
            // BNDockWinCtl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.grpBN);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "BNDockWinCtl";
            this.Size = new System.Drawing.Size(344, 378);

            ((System.ComponentModel.ISupportInitialize)(this.picBN)).EndInit();
            this.grpBN.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
