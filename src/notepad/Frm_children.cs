/*
 * Hosts one document in an MDI child window: a docked multiline text box with an edit menu, a
 * format menu and a status bar. A file is opened through GetFileRead or by dropping files; both
 * set myfile and call FileRead. Saving goes through GetFileSave, which asks for a path only while
 * myfile is null, and then FileWrite. Reading and writing both copy the text into initstr, and the
 * Closing handler compares the box against it to decide whether to offer a save. After each key or
 * mouse release, checkrow turns the caret offset into a line and column for the second status
 * panel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.IO;
namespace notepad
{
	/// <summary>
	/// Frm_children 的摘要说明。
	/// </summary>

	public class Frm_children : System.Windows.Forms.Form
	{
		internal System.Windows.Forms.MainMenu MainMenu1;
		internal System.Windows.Forms.MenuItem MenuItem1;
		internal System.Windows.Forms.MenuItem MenuItem3;
		internal System.Windows.Forms.MenuItem MenuItem8;
		internal System.Windows.Forms.MenuItem MenuItem4;
		internal System.Windows.Forms.MenuItem MenuItem5;
		internal System.Windows.Forms.MenuItem MenuItem6;
		internal System.Windows.Forms.MenuItem MenuItem7;
		internal System.Windows.Forms.MenuItem MenuItem9;
		internal System.Windows.Forms.MenuItem MenuItem10;
		internal System.Windows.Forms.MenuItem MenuItem11;
		internal System.Windows.Forms.MenuItem MenuItem12;
		internal System.Windows.Forms.MenuItem MenuItem13;
		internal System.Windows.Forms.MenuItem MenuItem14;
		internal System.Windows.Forms.MenuItem MenuItem15;
		internal System.Windows.Forms.MenuItem MenuItem2;
		internal System.Windows.Forms.MenuItem MenuItem16;
		internal System.Windows.Forms.MenuItem MenuItem17;
		internal System.Windows.Forms.MenuItem MenuItem19;
		internal System.Windows.Forms.MenuItem MenuItem18;
		internal System.Windows.Forms.FontDialog DLGfont;
		internal System.Windows.Forms.ColorDialog DLGcolor;
		internal System.Windows.Forms.ImageList ImgList;
		internal System.Windows.Forms.StatusBar Stsbar;
		internal System.Windows.Forms.StatusBarPanel SPbar1;
		internal System.Windows.Forms.StatusBarPanel SPbar2;
		internal System.Windows.Forms.StatusBarPanel SPbar3;
		internal System.Windows.Forms.SaveFileDialog fsoDLS;
		internal System.Windows.Forms.OpenFileDialog fsoDLO;
		internal System.Windows.Forms.TextBox txt_body;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// File backing this window. It stays null until a file is opened or a save path is chosen,
		/// and is set back to null once the window has closed.
		/// </summary>
		FileInfo myfile;
		/// <summary>
		/// Text as last loaded or saved. Any difference from the text box counts as an unsaved
		/// change when the window closes.
		/// </summary>
		string initstr="";

		public Frm_children()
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources;
			resources = new System.Resources.ResourceManager(typeof(Frm_children));
			this.MainMenu1 = new System.Windows.Forms.MainMenu();
			this.MenuItem1 = new System.Windows.Forms.MenuItem();
			this.MenuItem3 = new System.Windows.Forms.MenuItem();
			this.MenuItem8 = new System.Windows.Forms.MenuItem();
			this.MenuItem4 = new System.Windows.Forms.MenuItem();
			this.MenuItem5 = new System.Windows.Forms.MenuItem();
			this.MenuItem6 = new System.Windows.Forms.MenuItem();
			this.MenuItem7 = new System.Windows.Forms.MenuItem();
			this.MenuItem9 = new System.Windows.Forms.MenuItem();
			this.MenuItem10 = new System.Windows.Forms.MenuItem();
			this.MenuItem11 = new System.Windows.Forms.MenuItem();
			this.MenuItem12 = new System.Windows.Forms.MenuItem();
			this.MenuItem13 = new System.Windows.Forms.MenuItem();
			this.MenuItem14 = new System.Windows.Forms.MenuItem();
			this.MenuItem15 = new System.Windows.Forms.MenuItem();
			this.MenuItem2 = new System.Windows.Forms.MenuItem();
			this.MenuItem16 = new System.Windows.Forms.MenuItem();
			this.MenuItem17 = new System.Windows.Forms.MenuItem();
			this.MenuItem19 = new System.Windows.Forms.MenuItem();
			this.MenuItem18 = new System.Windows.Forms.MenuItem();
			this.DLGfont = new System.Windows.Forms.FontDialog();
			this.DLGcolor = new System.Windows.Forms.ColorDialog();
			this.ImgList = new System.Windows.Forms.ImageList(this.components);
			this.Stsbar = new System.Windows.Forms.StatusBar();
			this.SPbar1 = new System.Windows.Forms.StatusBarPanel();
			this.SPbar2 = new System.Windows.Forms.StatusBarPanel();
			this.SPbar3 = new System.Windows.Forms.StatusBarPanel();
			this.fsoDLS = new System.Windows.Forms.SaveFileDialog();
			this.fsoDLO = new System.Windows.Forms.OpenFileDialog();
			this.txt_body = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.SPbar1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.SPbar2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.SPbar3)).BeginInit();
			this.SuspendLayout();
			// 
			// MainMenu1
			// 
			this.MainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.MenuItem1,
																					  this.MenuItem2});
			// 
			// MenuItem1
			// 
			this.MenuItem1.Index = 0;
			this.MenuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.MenuItem3,
																					  this.MenuItem8,
																					  this.MenuItem4,
																					  this.MenuItem5,
																					  this.MenuItem6,
																					  this.MenuItem7,
																					  this.MenuItem9,
																					  this.MenuItem10,
																					  this.MenuItem11,
																					  this.MenuItem12,
																					  this.MenuItem13,
																					  this.MenuItem14,
																					  this.MenuItem15});
			this.MenuItem1.Text = "编辑(&E)";
			// 
			// MenuItem3
			// 
			this.MenuItem3.Index = 0;
			this.MenuItem3.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
			this.MenuItem3.Text = "撤销";
			this.MenuItem3.Click += new System.EventHandler(this.MenuItem3_Click);
			// 
			// MenuItem8
			// 
			this.MenuItem8.Index = 1;
			this.MenuItem8.Text = "-";
			// 
			// MenuItem4
			// 
			this.MenuItem4.Index = 2;
			this.MenuItem4.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.MenuItem4.Text = "剪切\r\n";
			this.MenuItem4.Click += new System.EventHandler(this.MenuItem4_Click);
			// 
			// MenuItem5
			// 
			this.MenuItem5.Index = 3;
			this.MenuItem5.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.MenuItem5.Text = "复制";
			this.MenuItem5.Click += new System.EventHandler(this.MenuItem5_Click);
			// 
			// MenuItem6
			// 
			this.MenuItem6.Index = 4;
			this.MenuItem6.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.MenuItem6.Text = "粘贴";
			this.MenuItem6.Click += new System.EventHandler(this.MenuItem6_Click);
			// 
			// MenuItem7
			// 
			this.MenuItem7.Index = 5;
			this.MenuItem7.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.MenuItem7.Text = "删除";
			this.MenuItem7.Click += new System.EventHandler(this.MenuItem7_Click);
			// 
			// MenuItem9
			// 
			this.MenuItem9.Index = 6;
			this.MenuItem9.Text = "-";
			// 
			// MenuItem10
			// 
			this.MenuItem10.Enabled = false;
			this.MenuItem10.Index = 7;
			this.MenuItem10.Text = "查找";
			// 
			// MenuItem11
			// 
			this.MenuItem11.Enabled = false;
			this.MenuItem11.Index = 8;
			this.MenuItem11.Text = "查找下一个";
			// 
			// MenuItem12
			// 
			this.MenuItem12.Enabled = false;
			this.MenuItem12.Index = 9;
			this.MenuItem12.Text = "替换";
			// 
			// MenuItem13
			// 
			this.MenuItem13.Index = 10;
			this.MenuItem13.Text = "-";
			// 
			// MenuItem14
			// 
			this.MenuItem14.Index = 11;
			this.MenuItem14.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.MenuItem14.Text = "全选";
			this.MenuItem14.Click += new System.EventHandler(this.MenuItem14_Click);
			// 
			// MenuItem15
			// 
			this.MenuItem15.Index = 12;
			this.MenuItem15.Text = "日期/时间";
			this.MenuItem15.Click += new System.EventHandler(this.MenuItem15_Click);
			// 
			// MenuItem2
			// 
			this.MenuItem2.Index = 1;
			this.MenuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.MenuItem16,
																					  this.MenuItem17,
																					  this.MenuItem19,
																					  this.MenuItem18});
			this.MenuItem2.Text = "格式(&F)";
			// 
			// MenuItem16
			// 
			this.MenuItem16.Checked = true;
			this.MenuItem16.Index = 0;
			this.MenuItem16.Text = "自动换行";
			this.MenuItem16.Click += new System.EventHandler(this.MenuItem16_Click);
			// 
			// MenuItem17
			// 
			this.MenuItem17.Index = 1;
			this.MenuItem17.Text = "字体";
			this.MenuItem17.Click += new System.EventHandler(this.MenuItem17_Click);
			// 
			// MenuItem19
			// 
			this.MenuItem19.Index = 2;
			this.MenuItem19.Text = "背景";
			this.MenuItem19.Click += new System.EventHandler(this.MenuItem19_Click);
			// 
			// MenuItem18
			// 
			this.MenuItem18.Checked = true;
			this.MenuItem18.Index = 3;
			this.MenuItem18.Text = "状态栏";
			this.MenuItem18.Click += new System.EventHandler(this.MenuItem18_Click);
			// 
			// DLGfont
			// 
			this.DLGfont.ShowColor = true;
			// 
			// DLGcolor
			// 
			this.DLGcolor.FullOpen = true;
			// 
			// ImgList
			// 
			this.ImgList.ImageSize = new System.Drawing.Size(16, 16);
			this.ImgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImgList.ImageStream")));
			this.ImgList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// Stsbar
			// 
			this.Stsbar.Location = new System.Drawing.Point(0, 251);
			this.Stsbar.Name = "Stsbar";
			this.Stsbar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																					  this.SPbar1,
																					  this.SPbar2,
																					  this.SPbar3});
			this.Stsbar.ShowPanels = true;
			this.Stsbar.Size = new System.Drawing.Size(424, 22);
			this.Stsbar.TabIndex = 2;
			// 
			// SPbar1
			// 
			this.SPbar1.Text = "当前状态：";
			this.SPbar1.Width = 270;
			// 
			// SPbar2
			// 
			this.SPbar2.MinWidth = 1;
			this.SPbar2.Text = "行:1　　列:1";
			this.SPbar2.Width = 120;
			// 
			// SPbar3
			// 
			this.SPbar3.Width = 1000;
			// 
			// fsoDLS
			// 
			this.fsoDLS.Filter = "Text files|*.txt|All files|*.*";
			// 
			// fsoDLO
			// 
			this.fsoDLO.Filter = "Text files|*.txt|All files|*.*";
			// 
			// txt_body
			// 
			this.txt_body.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txt_body.Location = new System.Drawing.Point(0, 0);
			this.txt_body.MaxLength = 0;
			this.txt_body.Multiline = true;
			this.txt_body.Name = "txt_body";
			this.txt_body.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txt_body.Size = new System.Drawing.Size(424, 251);
			this.txt_body.TabIndex = 0;
			this.txt_body.Text = "";
			this.txt_body.MouseUp += new System.Windows.Forms.MouseEventHandler(this.txt_body_MouseUp);
			this.txt_body.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txt_body_KeyUp);
			// 
			// Frm_children
			// 
			this.AllowDrop = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(424, 273);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.txt_body,
																		  this.Stsbar});
			this.Menu = this.MainMenu1;
			this.Name = "Frm_children";
			this.Text = "新建文本 - 未命名";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Frm_children_Closing);
			this.Load += new System.EventHandler(this.Frm_children_Load);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Frm_children_DragDrop);
			this.Closed += new System.EventHandler(this.Frm_children_Closed);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.Frm_children_DragEnter);
			((System.ComponentModel.ISupportInitialize)(this.SPbar1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.SPbar2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.SPbar3)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		//文件打开读

		public void GetFileRead()
		{
			// Cancelling the dialog leaves this form without a parent and unshown.
			if(fsoDLO.ShowDialog()==DialogResult.OK)
			{ 
				myfile=new FileInfo(fsoDLO.FileName);
				FileRead();
			}
		}
		//读函数
		private void FileRead()
		{
			if(myfile.Exists)
			{
				this.Text=myfile.FullName;
				try
				{
					// FileMode.Open throws if the file disappeared after the Exists check. The
					// catch below reports the error and the window is still shown.
					FileStream f=myfile.Open(FileMode.Open);
					// Encoding.Default is the system's ANSI code page, the same one FileWrite
					// uses, so saved text reads back the same way.
					StreamReader fr=new StreamReader(f,System.Text.Encoding.Default); 
					// An empty file empties the text box.
					if(f.Length>0)
					{
						txt_body.Text=fr.ReadToEnd();
						initstr=txt_body.Text;
					}
					else txt_body.Text=initstr="";
					fr.Close();
					f.Close();

				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message.ToString());
				}

				this.Show();
			}
			else
			{
				MessageBox.Show("文件不存在！");
			}
		}
		//文件保存
		public void GetFileSave()
		{
			// A null myfile means the text has never been tied to a path, so the user is asked for
			// one. Otherwise the known file is overwritten without a prompt.
			if(myfile==null)
			{
				if(fsoDLS.ShowDialog()==DialogResult.OK)
				{
					myfile=new FileInfo(fsoDLS.FileName);
					FileWrite();
				}
				else return;
			}
			else FileWrite();

		}//写函数
		private void FileWrite()
		{
			try
			{
				this.Text=myfile.FullName;
				// FileMode.Create truncates an existing file, so the whole text replaces the old
				// contents.
				FileStream f=myfile.Open(FileMode.Create);		
				StreamWriter fw=new StreamWriter(f,System.Text.Encoding.Default); 
				fw.Write(txt_body.Text); 
				initstr=txt_body.Text;//保存后重置初试值
				fw.Close();
				f.Close();
				SPbar1.Text="当前状态：文件保存完毕";
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message.ToString());
			}

		}

		//文件关闭和保存
		private void Frm_children_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			//自动保存
			if(txt_body.Text.ToString()!=initstr)
			{
			
				String m=MessageBox.Show(this,this.Text+" 文件内容已更改，是否保存？","提醒",System.Windows.Forms.MessageBoxButtons.YesNoCancel,System.Windows.Forms.MessageBoxIcon.None,System.Windows.Forms.MessageBoxDefaultButton.Button1).ToString();
				// Yes saves through GetFileSave, and Cancel sets e.Cancel to keep the window open, as
				// does a save that was cancelled or failed. No lets the window close with the changes
				// discarded.
				if(m==DialogResult.Yes.ToString())this.GetFileSave();
				if(m==DialogResult.Yes.ToString()&&txt_body.Text.ToString()!=initstr)e.Cancel=true;
				if(m==DialogResult.Cancel.ToString())e.Cancel=true;
			}
		}

		private void Frm_children_Closed(object sender, System.EventArgs e)
		{
			myfile=null;
		}

		private void Frm_children_Load(object sender, System.EventArgs e)
		{
			SPbar1.Text="当前状态：文件打开";
		}

		private void MenuItem3_Click(object sender, System.EventArgs e)
		{
			// Undo followed by ClearUndo leaves a single step, so an undone edit cannot be brought
			// back by undoing again.
			if(txt_body.CanUndo)
			{
				txt_body.Undo();
				txt_body.ClearUndo();
			}
		}

		private void MenuItem4_Click(object sender, System.EventArgs e)//剪切
		{
			// Cut runs only when there is a selection; with nothing selected the clipboard is left
			// untouched.
			if(txt_body.SelectedText!="")
				txt_body.Cut();
		
		}

		private void MenuItem5_Click(object sender, System.EventArgs e)
		{
			txt_body.Copy();

		}

		private void MenuItem6_Click(object sender, System.EventArgs e) //粘贴
		{
			txt_body.Paste();
		}

		private void MenuItem7_Click(object sender, System.EventArgs e)
		{
			// Assigning an empty string replaces the selection, which deletes it. With nothing
			// selected, the character after the caret is selected first, as the Del key does; a
			// CR LF line break counts as one.
			if(txt_body.SelectedText=="")
				txt_body.SelectionLength=string.CompareOrdinal(txt_body.Text,txt_body.SelectionStart,"\r\n",0,2)==0?2:1;
			txt_body.SelectedText="";
		}

		private void MenuItem14_Click(object sender, System.EventArgs e)
		{
			txt_body.SelectAll();
		}

		private void MenuItem15_Click(object sender, System.EventArgs e)//添加日期/时间
		{
			// Appends at the end of the text whatever the caret position, in the current culture's
			// date and time format.
			txt_body.AppendText(DateTime.Now.ToString());
		}

		private void MenuItem17_Click(object sender, System.EventArgs e)
		{
			if(DLGfont.ShowDialog()==DialogResult.OK)
			{

				txt_body.Font=DLGfont.Font;
				txt_body.ForeColor=DLGfont.Color;
			}
		}

		private void MenuItem19_Click(object sender, System.EventArgs e)
		{
			if(DLGcolor.ShowDialog()==DialogResult.OK)
			{ 
				// Only the text box background changes; the status bar keeps its colour.
				txt_body.BackColor=DLGcolor.Color;
			}
		}

		private void MenuItem16_Click(object sender, System.EventArgs e)//自动换行
		{
			// Word wrap and the menu check mark are flipped together, so the mark follows the text
			// box; both start as true.
			if(txt_body.WordWrap==true)
			{
				txt_body.WordWrap=false;
				MenuItem16.Checked=false;
			}
			else
			{
				txt_body.WordWrap=true;
				MenuItem16.Checked=true;
			}
		}

		private void MenuItem18_Click(object sender, System.EventArgs e)
		{
			
			if(Stsbar.Visible==true)
			{
				Stsbar.Visible=false;
				MenuItem18.Checked=false;
			}
			else			
			{
				Stsbar.Visible=true;
				MenuItem18.Checked=true;
			}
		}
		
		//测得frm_body当前按键触发时的坐标
		public string checkrow()
		{
			int startp=txt_body.SelectionStart;//按键时光标处于所有字符串的位置
			int i,j;//遍历字符串所在行的坐标
			int sitesum=0;//总时的字符， 起始位置
			int lastsitesum=0;//上一组的总时的字符，位置
			// GetUpperBound(0) is the last line index. For empty text it is -1, so the loop never
			// runs and null is returned.
			int len=txt_body.Lines.GetUpperBound(0);//有数据的行数
			string text=null;
			for(i=0;i<=len;i++)
			{
				//最后增加 回车和换行，共两位
				sitesum+=txt_body.Lines[i].Length+2;
				// The first line whose end lies past the caret holds it.
				if(startp<sitesum )
				{			
					// The column offset is the caret position minus lastsitesum, the total length
					// of the earlier lines including their breaks. Both are zero-based, hence the
					// +1 when the text is formatted.
					if(i==0) j=startp;
					else j=startp-lastsitesum;
					text="行:"+(i+1).ToString()+"　　列:"+(j+1).ToString();
					break;
				}
				lastsitesum+=txt_body.Lines[i].Length+2;
			}
			return text;
		}

		private void txt_body_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			
			// Refreshed after every key release, so arrow keys update the position as well as
			// typing does.
			SPbar2.Text=checkrow();			
		}

		private void txt_body_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A click moves the caret without any key, so the position is recomputed on mouse
			// release too.
			SPbar2.Text=checkrow();
		}


		private void Frm_children_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// FileDrop data is an array of full paths, one per dropped file.
			Array a=(Array)e.Data.GetData(DataFormats.FileDrop);
			DragFileOpen(a);
		}

		private void Frm_children_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Accepting with Link is what allows DragDrop to fire; any other data is refused.
			if(e.Data.GetDataPresent(DataFormats.FileDrop))
				e.Effect=DragDropEffects.Link;
			else 
				e.Effect=DragDropEffects.None;
		}
		public void DragFileOpen(Array filename)
		{
			int i=0;

			// Each path is read into this same window in turn, replacing myfile, the title and
			// usually the text. With several files, the last readable one is what remains.
			for(i=0;i<=filename.GetUpperBound(0);i++)
			{
				try
				{
					myfile=new FileInfo(filename.GetValue(i).ToString());
					FileRead();
		
				}
				catch(Exception ex)
				{
					// A bad path is reported and the loop moves on to the next file.
					MessageBox.Show( ex.Message.ToString());
				}
			}
		}

	}
}
