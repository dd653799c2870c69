/**************************************************
 * 檔案名稱：Dialog.cs
 * 系統名稱：LiveUpdate Server
 * 模組名稱：SplashForm Class
 * 功能說明：繼承自Form的視窗類別
   ***********************************************/
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DortaRen;

namespace DortaRen
{
  /// <summary>
  /// A borderless, slightly transparent form whose image title panel can be dragged to move the
  /// window. Content goes in the Down panel below the title.
  /// </summary>
  public class SplashForm : Form
  {
    /// <summary>
    /// Color names read by Color.FromName. The parameterless constructor picks one at random for
    /// the background.
    /// </summary>
    private string[] colorNames ={
      j.ba(1822469539),
      j.ba(1822469521),
      j.ba(1822469507),
      j.ba(1822469757),
      j.ba(1822469730),
      j.ba(1822469714),
      j.ba(1822469698),
      j.ba(1822469689),
      j.ba(1822469676),
      j.ba(1822469657),
      j.ba(1822469652)
    };
    private bool dragging;
    private int dragX,dragY;
    protected Panel Down;
    protected Panel TitlePanel;
    private Label titleLabel;
    private System.ComponentModel.IContainer components;


    public SplashForm()
    {
      //
      // Windows Form 設計員支援的必要項
      //
      InitializeComponent();

      Random rd = new Random();
      // The upper bound is exclusive, so every index of the names can be drawn.
      int num = rd.Next(0,colorNames.Length);
      BackColor =
        Color.FromName(colorNames[num]);
      titleLabel.BackColor =
        Color.FromArgb(0xFF,0x99,0x00);

      // The same height and position are applied again in OnFormLoad.
      TitlePanel.Height = 100;
      titleLabel.Location = new Point(12,26);
    }

    public SplashForm(string  s)
    {
      //
      // Windows Form 設計員支援的必要項
      //
      InitializeComponent();
      BackColor =
        Color.FromName(s);
      titleLabel.BackColor =
        Color.FromArgb(0xFF,0x99,0x00);
    }

    #region Component Designer generated code
    /// <summary>
    /// 設計工具支援所須的方法 - 請勿使用程式碼編輯器修改
    /// 這個方法的內容。
    /// </summary>
    void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashForm));
      this.TitlePanel = new System.Windows.Forms.Panel();
      this.titleLabel = new System.Windows.Forms.Label();
      this.Down = new System.Windows.Forms.Panel();

      TitlePanel.SuspendLayout();
      this.SuspendLayout();
      this.TitlePanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject(j.ba(1822469638))));
      this.TitlePanel.Controls.Add(this.titleLabel);
      this.TitlePanel.Dock = System.Windows.Forms.DockStyle.Top;
      this.TitlePanel.Location = new System.Drawing.Point(0, 0);
      this.TitlePanel.Name = j.ba(1822469871);
      this.TitlePanel.Size = new System.Drawing.Size(481, 100);
      this.TitlePanel.TabIndex = 1;
      this.TitlePanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnTitleMouseDown);
      this.TitlePanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnTitleMouseMove);
      this.TitlePanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnTitleMouseUp);
      this.titleLabel.AutoSize = true;
      this.titleLabel.Font = new System.Drawing.Font(j.ba(1822469860), 36F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
      this.titleLabel.ForeColor = System.Drawing.Color.White;
      this.titleLabel.Location = new System.Drawing.Point(12, 26);
      this.titleLabel.Name = j.ba(1822469841);
      this.titleLabel.Size = new System.Drawing.Size(164, 48);
      this.titleLabel.TabIndex = 0;
      this.titleLabel.Text = j.ba(1822469839);
      this.Down.AutoScroll = true;
      this.Down.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Down.Location = new System.Drawing.Point(0, 100);
      this.Down.Name = j.ba(1822469816);
      this.Down.Size = new System.Drawing.Size(481, 256);
      this.Down.TabIndex = 0;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
      this.ClientSize = new System.Drawing.Size(481, 356);
      this.Controls.Add(this.Down);
      this.Controls.Add(this.TitlePanel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = j.ba(1822469815);
      this.Opacity = 0.96;
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = j.ba(1822469815);
      this.Load += new System.EventHandler(OnFormLoad);
      TitlePanel.ResumeLayout(false);
      TitlePanel.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion

    public override string Text 
    {
      get 
      {
         return base.Text;
      }
      set 
      {
         base.Text = value;
         // Mirrors the caption into the title label, because the borderless form shows no system
         // title bar.
         titleLabel.Text = value;
      }
    }

    private void OnFormLoad(object sender , System.EventArgs e)      // Load Event
    {
      TitlePanel.Height = 100;
      titleLabel.Location = new Point(12,26);
    }
    private void OnTitleMouseDown(object sender , MouseEventArgs e)
    {
     // Records the press point in title-panel coordinates.
     dragX = e.X;
     dragY = e.Y;
     dragging = true;
    }
    private void OnTitleMouseMove(object sender , MouseEventArgs e)
    {
      if (dragging == true)
      {
       // The panel moves with the form, so e.X minus dragX is how far the pointer moved. For
       // example, a press at X=50 and a move to X=60 shifts Left by 10, which keeps the same grip
       // point under the cursor.
       this.Left = this.Left + e.X - dragX;
       this.Top = this.Top + e.Y - dragY;
      }
    }
    private void OnTitleMouseUp(object sender , MouseEventArgs e)
    {
      // Releasing the button ends the drag, so later moves over the panel do not shift the form.
      dragging = false;
    }
    /// <summary>
    /// 清除任何使用中的資源。
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
          components.Dispose();
      }
      base.Dispose( disposing );
    }

  }
}
