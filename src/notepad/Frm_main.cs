/*
 * Runs the application as an MDI container that creates and hosts Frm_children windows. New makes
 * an empty child parented here and enables the save and window-layout items. Open creates a child
 * parented here that shows itself once a file is read. Loading the form runs the New
 * handler, so the program starts with one empty child. The Window menu lists open children through
 * MdiList, and the page setup and print dialogs share a single PrintDocument.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Printing;
namespace notepad
{
	/// <summary>
	/// Frm_main 的摘要说明。
	/// </summary>
	public class Frm_main : System.Windows.Forms.Form
	{
		internal System.Windows.Forms.MainMenu MainMenu1;
		internal System.Windows.Forms.MenuItem MIF_file;
		internal System.Windows.Forms.MenuItem MIF_new;
		internal System.Windows.Forms.MenuItem MIF_open;
		internal System.Windows.Forms.MenuItem MIF_save;
		internal System.Windows.Forms.MenuItem MIF_saveall;
		internal System.Windows.Forms.MenuItem MenuItem9;
		internal System.Windows.Forms.MenuItem MenuItem4;
		internal System.Windows.Forms.MenuItem MIF_exit;
		internal System.Windows.Forms.MenuItem MIW_window;
		internal System.Windows.Forms.MenuItem MIW_layer;
		internal System.Windows.Forms.MenuItem MIW_draw;
		internal System.Windows.Forms.MenuItem MIH_help;
		internal System.Windows.Forms.MenuItem MIF_pageset;
		internal System.Windows.Forms.MenuItem MIF_pageprint;
		internal System.Windows.Forms.MenuItem MIH_about;


		/// <summary>
		/// Shared by the page setup and print dialogs, so settings chosen in page setup carry over
		/// to printing.
		/// </summary>
		private System.Drawing.Printing.PrintDocument printDocument;
		/// <summary>
		/// Offset in the printed text where the next page begins; back to 0 after the last page.
		/// </summary>
		private int printstart=0;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
		public Frm_main()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.MainMenu1 = new System.Windows.Forms.MainMenu();
			this.MIF_file = new System.Windows.Forms.MenuItem();
			this.MIF_new = new System.Windows.Forms.MenuItem();
			this.MIF_open = new System.Windows.Forms.MenuItem();
			this.MIF_save = new System.Windows.Forms.MenuItem();
			this.MIF_saveall = new System.Windows.Forms.MenuItem();
			this.MenuItem9 = new System.Windows.Forms.MenuItem();
			this.MIF_pageset = new System.Windows.Forms.MenuItem();
			this.MIF_pageprint = new System.Windows.Forms.MenuItem();
			this.MenuItem4 = new System.Windows.Forms.MenuItem();
			this.MIF_exit = new System.Windows.Forms.MenuItem();
			this.MIW_window = new System.Windows.Forms.MenuItem();
			this.MIW_layer = new System.Windows.Forms.MenuItem();
			this.MIW_draw = new System.Windows.Forms.MenuItem();
			this.MIH_help = new System.Windows.Forms.MenuItem();
			this.MIH_about = new System.Windows.Forms.MenuItem();

			this.printDocument  = new System.Drawing.Printing.PrintDocument();


			this.MainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.MIF_file,
																					  this.MIW_window,
																					  this.MIH_help});
			// 
			// MIF_file
			// 
			this.MIF_file.Index = 0;
			this.MIF_file.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.MIF_new,
																					 this.MIF_open,
																					 this.MIF_save,
																					 this.MIF_saveall,
																					 this.MenuItem9,
																					 this.MIF_pageset,
																					 this.MIF_pageprint,
																					 this.MenuItem4,
																					 this.MIF_exit});
			this.MIF_file.Text = "文件(&F)";
			// 
			// MIF_new
			// 
			this.MIF_new.Index = 0;
			this.MIF_new.Text = "新建(&N)";
			this.MIF_new.Click += new System.EventHandler(this.MIF_new_Click);
			// 
			// MIF_open
			// 
			this.MIF_open.Index = 1;
			this.MIF_open.Text = "打开(&O)";
			this.MIF_open.Click += new System.EventHandler(this.MIF_open_Click);
			// 
			// MIF_save
			// 
			this.MIF_save.Enabled = false;
			this.MIF_save.Index = 2;
			this.MIF_save.Text = "保存(&S)";
			this.MIF_save.Click += new System.EventHandler(this.MIF_save_Click);
			// 
			// MIF_saveall
			// 
			this.MIF_saveall.Enabled = false;
			this.MIF_saveall.Index = 3;
			this.MIF_saveall.Text = "保存全部(&Sa)";
			this.MIF_saveall.Click += new System.EventHandler(this.MIF_saveall_Click);
			// 
			// MenuItem9
			// 
			this.MenuItem9.Index = 4;
			this.MenuItem9.Text = "-";
			// 
			// MIF_pageset
			// 
			this.MIF_pageset.Index = 5;
			this.MIF_pageset.Text = "页面设置(&U)";
			this.MIF_pageset.Click += new System.EventHandler(this.MIF_pageset_Click);
			// 
			// MIF_pageprint
			// 
			this.MIF_pageprint.Index = 6;
			this.MIF_pageprint.Text = "打印(&P)";
			this.MIF_pageprint.Click += new System.EventHandler(this.MIF_pageprint_Click);
			// 
			// MenuItem4
			// 
			this.MenuItem4.Index = 7;
			this.MenuItem4.Text = "-";
			// 
			// MIF_exit
			// 
			this.MIF_exit.Index = 8;
			this.MIF_exit.Text = "退出(&X)";
			this.MIF_exit.Click += new System.EventHandler(this.MIF_exit_Click);
			// 
			// MIW_window
			// 
			this.MIW_window.Index = 1;
			this.MIW_window.MdiList = true;
			this.MIW_window.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.MIW_layer,
																					   this.MIW_draw});
			this.MIW_window.MergeOrder = 2;
			this.MIW_window.Text = "窗口(&W)";
			// 
			// MIW_layer
			// 
			this.MIW_layer.Enabled = false;
			this.MIW_layer.Index = 0;
			this.MIW_layer.Text = "层叠(&H)";
			this.MIW_layer.Click += new System.EventHandler(this.MIW_layer_Click);
			// 
			// MIW_draw
			// 
			this.MIW_draw.Enabled = false;
			this.MIW_draw.Index = 1;
			this.MIW_draw.Text = "平铺(&W)";
			this.MIW_draw.Click += new System.EventHandler(this.MIW_draw_Click);
			// 
			// MIH_help
			// 
			this.MIH_help.Index = 2;
			this.MIH_help.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.MIH_about});
			this.MIH_help.MergeOrder = 3;
			this.MIH_help.Text = "帮助(&H)";
			// 
			// MIH_about
			// 
			this.MIH_about.Index = 0;
			this.MIH_about.Text = "关于(&A)";
			this.MIH_about.Click += new System.EventHandler(this.MIH_about_Click);

			this.printDocument.PrintPage+=new PrintPageEventHandler(printDocument_PrintPage);
			// 
			// Frm_main
			// 
			this.AllowDrop = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(520, 309);
			this.IsMdiContainer = true;
			this.Menu = this.MainMenu1;
			this.Name = "Frm_main";
			this.Text = "记屎布Beta v0.1";
			this.MdiChildActivate += new System.EventHandler(this.Frm_main_MdiChildActivate);
			this.Load += new System.EventHandler(this.MIF_new_Click);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Frm_main_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.Frm_main_DragEnter);

		}
		#endregion

		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Starts the message loop on this STA thread; the application exits when this window
			// closes.
			Application.Run(new Frm_main());
		}
		//新建窗口
		private void MIF_new_Click(object sender, System.EventArgs e)
		{

			Frm_children frm_child=new Frm_children();
			// Setting MdiParent before Show makes the child open inside this window's client area.
			frm_child.MdiParent=this;
			// Enabled before Show, whose activation gives the child its copy of the merged menu.
			MIF_save.Enabled=true;
			MIF_saveall.Enabled=true;
			MIW_draw.Enabled=true;
			MIW_layer.Enabled=true;
			frm_child.Show();
		}

		private void MIF_exit_Click(object sender, System.EventArgs e)
		{
			// Closing the container first raises Closing on each child, so each one can offer to
			// save or cancel the exit.
			this.Close();
		}

		private void MIF_open_Click(object sender, System.EventArgs e)
		{
			// The child is parented here but not shown; FileRead shows it only when a file is
			// chosen and exists, and otherwise it is disposed.
			Frm_children frm_child=new Frm_children();
			frm_child.MdiParent=this;
			frm_child.GetFileRead();
			if(!frm_child.Visible)frm_child.Dispose();
		}

		private void Frm_main_MdiChildActivate(object sender, System.EventArgs e)
		{

			// No active child is left once the last one has closed.
			if(this.ActiveMdiChild==null)
			{
				MIF_save.Enabled=false;
				MIF_saveall.Enabled=false;
				MIW_draw.Enabled=false;
				MIW_layer.Enabled=false;
			}
		}

		private void MIW_layer_Click(object sender, System.EventArgs e)
		{
			this.LayoutMdi(MdiLayout.Cascade);
		}

		private void MIW_draw_Click(object sender, System.EventArgs e)
		{
			// TileHorizontal stacks the children one above another, each spanning the full width.
			this.LayoutMdi(MdiLayout.TileHorizontal);
		}

		private void MIF_save_Click(object sender, System.EventArgs e)
		{
			Frm_children frm_child=this.ActiveMdiChild as Frm_children;
			if(frm_child!=null)
				frm_child.GetFileSave();
		}

		private void MIF_saveall_Click(object sender, System.EventArgs e)
		{
			foreach(Form frm in this.MdiChildren)
				((Frm_children)frm).GetFileSave();
		}

		private void MIH_about_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show(this.Text,MIH_about.Text);
		}

		private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
		{
			// Prints the active window's text in its own font, inside the page margins, each page
			// in whole lines from where the last one ended.
			Frm_children frm_child=this.ActiveMdiChild as Frm_children;
			if(frm_child!=null)
			{
				// MarginBounds is in hundredths of an inch. The page is drawn in points, the unit
				// that mono's printing uses whatever PageUnit says.
				e.Graphics.PageUnit=GraphicsUnit.Point;
				RectangleF bounds=new RectangleF(e.MarginBounds.X*0.72f,e.MarginBounds.Y*0.72f,e.MarginBounds.Width*0.72f,e.MarginBounds.Height*0.72f);
				string text=frm_child.txt_body.Text.Substring(printstart);
				StringFormat format=new StringFormat(StringFormatFlags.LineLimit);
				int chars,lines;
				e.Graphics.MeasureString(text,frm_child.txt_body.Font,bounds.Size,format,out chars,out lines);
				e.Graphics.DrawString(text,frm_child.txt_body.Font,Brushes.Black,bounds,format);
				printstart+=chars;
				e.HasMorePages=chars>0&&printstart<frm_child.txt_body.Text.Length;
			}
			if(!e.HasMorePages)printstart=0;
		}

		private void MIF_pageset_Click(object sender, System.EventArgs e)
		{
			PageSetupDialog setpageset=new PageSetupDialog();
			setpageset.Document=this.printDocument;
			// The dialog writes the user's choices into printDocument's default page settings.
			setpageset.ShowDialog();
			setpageset.Dispose();
		}

		private void MIF_pageprint_Click(object sender, System.EventArgs e)
		{
			PrintDialog printdlg=new PrintDialog();
			printdlg.Document=printDocument;
			// Printing runs only on OK, and the printer chosen in the dialog is stored in
			// printDocument's printer settings.
			if(printdlg.ShowDialog()==DialogResult.OK)
			{
				try
				{
					printDocument.Print();
				}
				catch(Exception ex)
				{
		
					MessageBox.Show(ex.Message.ToString()+"1");
				}


			}

			printdlg.Dispose();
		}

		private void Frm_main_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			Array a;
			int i=0;
			a=(Array)e.Data.GetData(DataFormats.FileDrop);
			for(i=0;i<=a.GetUpperBound(0);i++)
			{
				try
				{
					// Each dropped file opens in a child window of its own, read as a drop on a
					// child reads it.
					Frm_children frm_child=new Frm_children();
					frm_child.MdiParent=this;
					frm_child.DragFileOpen(new string[]{a.GetValue(i).ToString()});
					// A missing file is reported by FileRead and leaves no hidden window behind.
					if(!frm_child.Visible)frm_child.Dispose();
				}
				catch(Exception ex)
				{
					MessageBox.Show( ex.Message.ToString());
				}
			}
		}

		private void Frm_main_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// The Link effect lets files be dropped onto the container's own client area.
			if(e.Data.GetDataPresent(DataFormats.FileDrop))
				e.Effect=DragDropEffects.Link;
			else 
				e.Effect=DragDropEffects.None;
		}

	}

}
