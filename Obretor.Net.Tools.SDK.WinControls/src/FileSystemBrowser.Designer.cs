namespace Obretor.Net.Tools.SDK.WinControls.FileSystemDialogs
{
    public partial class FileSystemBrowser
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView MainListView;
        private System.Windows.Forms.ImageList CurrentDirSmallImages;
        private System.Windows.Forms.ImageList CurrentDirLargeImages;
        private System.Windows.Forms.ContextMenuStrip MainContextMenu;
        private System.Windows.Forms.ToolStripMenuItem RefreshMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem CutMenuItem;
        private System.Windows.Forms.ToolStripMenuItem CopyMenuItem;
        private System.Windows.Forms.ToolStripMenuItem PasteMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem NewFolderMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem ShowPropertiesMenuItem;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            MainListView = new System.Windows.Forms.ListView();
            MainContextMenu = new System.Windows.Forms.ContextMenuStrip(components);
            RefreshMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            CutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            CopyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            PasteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            NewFolderMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            ShowPropertiesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            MainContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainListView
            // 
            MainListView.ContextMenuStrip = MainContextMenu;
            MainListView.Dock = System.Windows.Forms.DockStyle.Fill;
            MainListView.FullRowSelect = true;
            MainListView.Location = new System.Drawing.Point(0, 0);
            MainListView.MultiSelect = false;
            MainListView.Name = "MainListView";
            MainListView.Size = new System.Drawing.Size(469, 295);
            MainListView.TabIndex = 0;
            MainListView.UseCompatibleStateImageBehavior = false;
            MainListView.View = System.Windows.Forms.View.Details;
            MainListView.SelectedIndexChanged += new System.EventHandler(MainListView_SelectedIndexChanged);
            MainListView.KeyDown += new System.Windows.Forms.KeyEventHandler(MainListView_KeyDown);
            MainListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(MainListView_MouseDoubleClick);
            // 
            // MainContextMenu
            // 
            MainContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { RefreshMenuItem, toolStripMenuItem1, CutMenuItem, CopyMenuItem, PasteMenuItem, toolStripMenuItem2, NewFolderMenuItem, toolStripMenuItem3, ShowPropertiesMenuItem });
            MainContextMenu.Name = "ContextMenu";
            MainContextMenu.Size = new System.Drawing.Size(160, 154);
            MainContextMenu.Opening += new System.ComponentModel.CancelEventHandler(ContextMenu_Opening);
            // 
            // RefreshMenuItem
            // 
            RefreshMenuItem.Enabled = false;
            RefreshMenuItem.Name = "RefreshMenuItem";
            RefreshMenuItem.Size = new System.Drawing.Size(150, 22);
            RefreshMenuItem.Text = "Aggiorna";
            RefreshMenuItem.Click += new System.EventHandler(RefreshMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new System.Drawing.Size(147, 6);
            toolStripMenuItem1.Visible = false;
            // 
            // CutMenuItem
            // 
            CutMenuItem.Enabled = false;
            CutMenuItem.Name = "CutMenuItem";
            CutMenuItem.Size = new System.Drawing.Size(150, 22);
            CutMenuItem.Text = "Taglia";
            CutMenuItem.Visible = false;
            // 
            // CopyMenuItem
            // 
            CopyMenuItem.Enabled = false;
            CopyMenuItem.Name = "CopyMenuItem";
            CopyMenuItem.Size = new System.Drawing.Size(150, 22);
            CopyMenuItem.Text = "Copia";
            CopyMenuItem.Visible = false;
            // 
            // PasteMenuItem
            // 
            PasteMenuItem.Enabled = false;
            PasteMenuItem.Name = "PasteMenuItem";
            PasteMenuItem.Size = new System.Drawing.Size(150, 22);
            PasteMenuItem.Text = "Incolla";
            PasteMenuItem.Visible = false;
            // 
            // toolStripMenuItem2
            // 
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            toolStripMenuItem2.Size = new System.Drawing.Size(147, 6);
            // 
            // NewFolderMenuItem
            // 
            NewFolderMenuItem.Enabled = false;
            NewFolderMenuItem.Name = "NewFolderMenuItem";
            NewFolderMenuItem.Size = new System.Drawing.Size(159, 22);
            NewFolderMenuItem.Text = "Nuova cartella...";
            NewFolderMenuItem.Click += new System.EventHandler(NewFolderMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            toolStripMenuItem3.Name = "toolStripMenuItem3";
            toolStripMenuItem3.Size = new System.Drawing.Size(147, 6);
            // 
            // ShowPropertiesMenuItem
            // 
            ShowPropertiesMenuItem.Enabled = false;
            ShowPropertiesMenuItem.Name = "ShowPropertiesMenuItem";
            ShowPropertiesMenuItem.Size = new System.Drawing.Size(150, 22);
            ShowPropertiesMenuItem.Text = "Proprietà";
            ShowPropertiesMenuItem.Click += new System.EventHandler(ShowPropertiesMenuItem_Click);
            // 
            // FileSystemBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(MainListView);
            this.Name = "FileSystemBrowser";
            this.Size = new System.Drawing.Size(469, 295);
            this.Load += new System.EventHandler(FileSystemBrowser_Load);
            MainContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
