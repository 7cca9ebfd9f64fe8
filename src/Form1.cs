/*
 * Adds admin entries to a game server's text configuration files that sit under the program's
 * folder. Form1_Load sets the captions and builds the file paths from the startup folder, and both
 * click handlers then rely on those paths. Button1_Click asks for a nickname (local mode only) and
 * a Steam ID, rewrites users.simple.txt, then calls WriteNewAdmins, which reports failure back
 * through the writefailed field. Button2_Click rewrites the same users file with a tagged entry
 * for the ID typed in TextBox1. Each rewrite reads the whole file, drops matching and blank lines,
 * appends or prepends one entry and overwrites the file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.IO;
using System.Text;

namespace WindowsApplication1
{
    /// <summary>
    /// The path fields are filled in Form1_Load, so the click handlers depend on Load having run
    /// first.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// The container owns ToolTip1, so disposing it also frees the tooltip.
        /// </summary>
        private System.ComponentModel.IContainer components;

        // 窗体重写 dispose 释放组件
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                // Runs in finally so the base form is disposed even if disposing the components
                // throws.
                base.Dispose(disposing);
            }
        }

        // Required by the Windows Form Designer
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.Button2 = new System.Windows.Forms.Button();
            this.TextBox1 = new System.Windows.Forms.TextBox();
            this.Label2 = new System.Windows.Forms.Label();
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.GroupBox1 = new System.Windows.Forms.GroupBox();
            this.RadioButton2 = new System.Windows.Forms.RadioButton();
            this.RadioButton1 = new System.Windows.Forms.RadioButton();
            this.Label1 = new System.Windows.Forms.Label();
            this.Button1 = new System.Windows.Forms.Button();
            this.GroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // Button2
            // 
            this.Button2.Font = new System.Drawing.Font("宋体", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
            this.Button2.ForeColor = System.Drawing.Color.Green;
            this.Button2.Location = new System.Drawing.Point(104, 208);
            this.Button2.Name = "Button2";
            this.Button2.Size = new System.Drawing.Size(152, 56);
            this.Button2.TabIndex = 1;
            this.Button2.Text = "添加管理员帐号";
            this.Button2.UseVisualStyleBackColor = true;
            this.Button2.Click += new System.EventHandler(this.Button2_Click);
            // 
            // TextBox1
            // 
            this.TextBox1.Font = new System.Drawing.Font("宋体", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
            this.TextBox1.ForeColor = System.Drawing.Color.Green;
            this.TextBox1.ImeMode = System.Windows.Forms.ImeMode.Hangul;
            this.TextBox1.Location = new System.Drawing.Point(8, 280);
            this.TextBox1.Name = "TextBox1";
            this.TextBox1.Size = new System.Drawing.Size(344, 21);
            this.TextBox1.TabIndex = 2;
            this.TextBox1.Text = "请填写正确的STEAM ID";
            this.TextBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.TextBox1.DoubleClick += new System.EventHandler(this.TextBox1_DoubleClick);
            // 
            // Label2
            // 
            this.Label2.Font = new System.Drawing.Font("宋体", 10.5f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
            this.Label2.ForeColor = System.Drawing.Color.Red;
            this.Label2.Location = new System.Drawing.Point(8, 8);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(344, 32);
            this.Label2.TabIndex = 4;
            this.Label2.Text = "L4D2管理员添加工具 VIP版 服务端需安装HLSW";
            this.Label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ToolTip1
            // 
            this.ToolTip1.AutomaticDelay = 200;
            this.ToolTip1.AutoPopDelay = 30000;
            this.ToolTip1.InitialDelay = 200;
            this.ToolTip1.IsBalloon = true;
            this.ToolTip1.ReshowDelay = 40;
            this.ToolTip1.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.ToolTip1.ToolTipTitle = "提示";
            // 
            // GroupBox1
            // 
            this.GroupBox1.Controls.Add(this.RadioButton2);
            this.GroupBox1.Controls.Add(this.RadioButton1);
            this.GroupBox1.Controls.Add(this.Label1);
            this.GroupBox1.Controls.Add(this.Button1);
            this.GroupBox1.Location = new System.Drawing.Point(8, 40);
            this.GroupBox1.Name = "GroupBox1";
            this.GroupBox1.Size = new System.Drawing.Size(344, 160);
            this.GroupBox1.TabIndex = 0;
            this.GroupBox1.TabStop = false;
            // 
            // RadioButton2
            // 
            this.RadioButton2.AutoSize = true;
            this.RadioButton2.Font = new System.Drawing.Font("宋体", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
            this.RadioButton2.ForeColor = System.Drawing.Color.Fuchsia;
            this.RadioButton2.Location = new System.Drawing.Point(224, 24);
            this.RadioButton2.Name = "RadioButton2";
            this.RadioButton2.Size = new System.Drawing.Size(88, 16);
            this.RadioButton2.TabIndex = 4;
            this.RadioButton2.Text = "ftp协议服务器";
            this.RadioButton2.UseVisualStyleBackColor = true;
            // 
            // RadioButton1
            // 
            this.RadioButton1.AutoSize = true;
            this.RadioButton1.Checked = true;
            this.RadioButton1.Font = new System.Drawing.Font("宋体", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
            this.RadioButton1.ForeColor = System.Drawing.Color.Fuchsia;
            this.RadioButton1.Location = new System.Drawing.Point(32, 24);
            this.RadioButton1.Name = "RadioButton1";
            this.RadioButton1.Size = new System.Drawing.Size(88, 16);
            this.RadioButton1.TabIndex = 3;
            this.RadioButton1.TabStop = true;
            this.RadioButton1.Text = "本地服务器";
            this.RadioButton1.UseVisualStyleBackColor = true;
            // 
            // Label1
            // 
            this.Label1.Font = new System.Drawing.Font("宋体", 10.5f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
            this.Label1.ForeColor = System.Drawing.Color.Blue;
            this.Label1.Location = new System.Drawing.Point(8, 120);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(328, 32);
            this.Label1.TabIndex = 3;
            this.Label1.Text = "服务器未安装";
            this.Label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Button1
            // 
            this.Button1.Font = new System.Drawing.Font("宋体", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
            this.Button1.ForeColor = System.Drawing.Color.Blue;
            this.Button1.Location = new System.Drawing.Point(96, 56);
            this.Button1.Name = "Button1";
            this.Button1.Size = new System.Drawing.Size(152, 56);
            this.Button1.TabIndex = 0;
            this.Button1.Text = "服务器安装";
            this.Button1.UseVisualStyleBackColor = true;
            this.Button1.Click += new System.EventHandler(this.Button1_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(359, 306);
            this.Controls.Add(this.GroupBox1);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.TextBox1);
            this.Controls.Add(this.Button2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "L4D2管理员添加工具";
            this.GroupBox1.ResumeLayout(false);
            this.GroupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal System.Windows.Forms.Button Button2;
        /// <summary>
        /// Writes the TextBox1 ID into users.simple.txt in code page 936, with a tag that carries
        /// the nickname.
        /// </summary>
        private void Button2_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the untouched placeholder is rejected; any other text, even blank, is taken
                // as the ID.
                if (TextBox1.Text == "请填写正确的STEAM ID")
                {
                    Interaction.MsgBox("请填写正确的STEAM ID");
                }
                else
                {
                    string nickname = Interaction.InputBox("请输入玩家人气昵称(非必填)", "L4D2管理员添加工具", "", -1, -1);
                    // InputBox returns an empty string on Cancel, so cancelling or leaving the
                    // nickname empty does nothing and shows no message.
                    if (nickname != "")
                    {
                        string s2 = "";
                        // Quoting the ID makes the search match whole IDs only: for abc the search
                        // text is "abc" with its quotes, so a line holding "abcd" is kept.
                        string sId = "\"" + TextBox1.Text + "\"";
                        // The reader must be closed before the writer below opens the same path,
                        // which is why Close comes before the StreamWriter.
                        var srd = new StreamReader(userssimple, Encoding.GetEncoding(936));
                        while (!srd.EndOfStream)
                        {
                            string line = srd.ReadLine();
                            // InStr returns 0 when the ID is absent, so lines already holding this
                            // ID are dropped along with blank lines.
                            if (Strings.InStr(line, sId, CompareMethod.Binary) == 0 && line != "")
                                s2 = s2 + "\r\n" + line;
                        }
                        // The entry is appended last, so adding an existing ID moves it to the end
                        // instead of duplicating it. The leading CRLF gives the file an empty
                        // first line, which the blank-line filter removes on the next rewrite.
                        s2 = s2 + "\r\n" + sId + @"\{""identity"" ""MyIdentity""} 年度赞助用户 [" + nickname + "\"";
                        srd.Close();
                        srd.Dispose();
                        // false means overwrite, so the file becomes exactly the rebuilt text.
                        var swr = new StreamWriter(userssimple, false, Encoding.GetEncoding(936));
                        swr.WriteLine(s2);
                        swr.Close();
                        Interaction.MsgBox("添加 " + sId + " 为管理员 并添加赞助标签 " + nickname);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including a missing users file, ends up here with the same retry
                // message.
                Interaction.MsgBox("写入出错, 请重试一次就OK.", MsgBoxStyle.Critical);
            }
        }

        internal System.Windows.Forms.TextBox TextBox1;
        /// <summary>
        /// Selecting everything on double-click lets the placeholder be replaced in one step.
        /// </summary>
        private void TextBox1_DoubleClick(object sender, EventArgs e)
        {
            TextBox1.SelectAll();
        }

        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.ToolTip ToolTip1;
        internal System.Windows.Forms.GroupBox GroupBox1;
        internal System.Windows.Forms.RadioButton RadioButton2;
        internal System.Windows.Forms.RadioButton RadioButton1;
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.Button Button1;
        string mp3path;
        string userssimple;
        string userssimplebak;
        string newadmins;
        string ftpnewadmins;
        /// <summary>
        /// Cleared at the start of Button1_Click and set only in WriteNewAdmins' catch block.
        /// </summary>
        bool writefailed;
        /// <summary>
        /// Holds the trimmed ID for WriteNewAdmins, which takes no parameters.
        /// </summary>
        string adminsteamid;
        public Form1()
        {
            // Load fires only when the form is shown, so subscribing before InitializeComponent is
            // fine.
            Load += Form1_Load;
            this.InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            this.Text = "L4D2管理员添加工具";
            Label1.Text = "服务器未安装";
            Label2.Text = "L4D2管理员添加工具 VIP版 服务端需安装HLSW";
            TextBox1.Text = "请填写正确的STEAM ID";
            Button1.Text = "服务器安装";
            Button2.Text = "添加管理员帐号";
            RadioButton1.Text = "本地服务器";
            RadioButton2.Text = "ftp协议服务器";
            GroupBox1.Text = "";
            ToolTip1.SetToolTip(Label2, "L4D2 VIP管理员添加工具 by Quanevia " + Constants.vbCrLf);
            ToolTip1.SetToolTip(RadioButton2, @"ftp协议服务器安装 请先修改好LocalServ.xpl里的服务器信息
如果原先已经安装,再次点安装会覆盖");
            ToolTip1.SetToolTip(Label1, "服务器状态");
            // The verbatim literals keep both backslashes, so each path contains doubled
            // separators.
            mp3path = Application.StartupPath + @"\\test.mp3";
            userssimple = Application.StartupPath + @"\\simple_server\\cfg\\users.simple.txt";
            userssimplebak = Application.StartupPath + @"\\bak\\users.simple.txt";
            newadmins = Application.StartupPath + @"\\simple_server\\cfg\\newadmins.txt";
            ftpnewadmins = Application.StartupPath + @"\\ftpserver\\simple_server\\cfg\\newadmins.txt";
        }

        private void Button1_Click(object sender, EventArgs e)
        {
            try
            {
                writefailed = false;
                string admintxt = "";
                // Only local mode asks for a server admin nickname; ftp mode goes straight to the
                // Steam ID.
                if (RadioButton1.Checked)
                {
                    admintxt = Interaction.InputBox("请输入服务器管理员昵称", "L4D2管理员添加工具", "", -1, -1);
                    if (admintxt == "" || admintxt == "")
                    {
                        Interaction.MsgBox("无效输入", MsgBoxStyle.Critical);
                        return;
                    }

                    // Quoted for the same reason as in Button2_Click: the filter below then
                    // matches only the whole quoted nickname.
                    admintxt = "\"" + admintxt + "\"";
                }

                // Cancel returns an empty string and falls into the invalid-ID branch. A blank
                // entry that is only spaces passes here and becomes empty after Trim.
                string steamid = Interaction.InputBox("请输入玩家STEAM ID", "L4D2管理员添加工具", "", -1, -1);
                if (steamid != "")
                {
                    adminsteamid = Strings.Trim(steamid);
                    // The two radio buttons share GroupBox1 and are mutually exclusive, so only
                    // one of the two branches runs.
                    if (RadioButton1.Checked)
                    {
                        Label1.Text = "安装服务器管理员 " + admintxt;
                        string s = "";
                        var srd = new StreamReader(userssimple, Encoding.GetEncoding(936));
                        while (!srd.EndOfStream)
                        {
                            string line = srd.ReadLine();
                            if (Strings.InStr(line, admintxt, CompareMethod.Binary) == 0 && line != "")
                                s = s + "\r\n" + line;
                        }

                        // The new entry gets the admin identity, with the Steam ID after the //
                        // marker.
                        s = s + "\r\n" + admintxt + @"\{""identity"" ""admin""} // " + adminsteamid + "\"";
                        srd.Close();
                        srd.Dispose();
                        var swr = new StreamWriter(userssimple, false, Encoding.GetEncoding(936));
                        swr.WriteLine(s);
                        swr.Close();
                        // WriteNewAdmins catches its own errors, so success is judged by
                        // writefailed rather than by an exception.
                        WriteNewAdmins();
                        if (!writefailed)
                            Interaction.MsgBox("服务器管理员 " + admintxt + " 添加成功 赶快享受吧! :)");
                    }

                    if (RadioButton2.Checked)
                    {
                        WriteNewAdmins();
                        if (!writefailed)
                            Interaction.MsgBox("服务器管理员添加成功 赶快享受吧!", MsgBoxStyle.OkOnly);
                    }
                }
                else
                {
                    Interaction.MsgBox("无效的STEAM ID", MsgBoxStyle.Critical);
                }
            }
            catch (Exception)
            {
                Interaction.MsgBox("写入出错, 请重试一次就OK.", MsgBoxStyle.Critical);
            }
        }

        /// <summary>
        /// Handles three files in turn. Dir returns an empty string when a file is missing, and
        /// then the file is created through an append-mode writer. Otherwise the file is read,
        /// rebuilt and overwritten in the ANSI code page. An exception stops the remaining files,
        /// but files already written stay changed.
        /// </summary>
        private void WriteNewAdmins()
        {
            try
            {
                string sa, sb, sc, s1, s2, s3, line;
                sa = Microsoft.VisualBasic.FileSystem.Dir(userssimplebak, FileAttribute.Normal);
                s1 = "";
                if (sa != "")
                {
                    var sr = new StreamReader(userssimplebak, Encoding.Default);
                    while (!sr.EndOfStream)
                    {
                        line = sr.ReadLine();
                        if (Strings.InStr(line, "", CompareMethod.Binary) == 0)
                            s1 = s1 + "\r\n" + line;
                    }
                    // The new entry is placed first, ahead of the kept lines.
                    s1 = "void" + '\u0002' + adminsteamid + s1;
                    sr.Close();
                    sr.Dispose();
                    var sw = new StreamWriter(userssimplebak, false, Encoding.Default);
                    sw.WriteLine(s1);
                    sw.Close();
                }
                else
                {
                    s1 = "void" + '\u0002' + adminsteamid;
                    // Append mode on a missing file creates it, so this branch writes a file
                    // holding just the one entry.
                    var sw = new StreamWriter(userssimplebak, true, Encoding.Default);
                    sw.WriteLine(s1);
                    sw.Close();
                }

                sb = Microsoft.VisualBasic.FileSystem.Dir(newadmins, FileAttribute.Normal);
                s2 = "";
                if (sb != "")
                {
                    var sr = new StreamReader(newadmins, Encoding.Default);
                    while (!sr.EndOfStream)
                    {
                        line = sr.ReadLine();
                        if (Strings.InStr(Strings.LCase(line), "", CompareMethod.Binary) == 0)
                            s2 = s2 + "\r\n" + line;
                    }
                    s2 = "" + s2;
                    sr.Close();
                    sr.Dispose();
                    var sw = new StreamWriter(newadmins, false, Encoding.Default);
                    sw.WriteLine(s2);
                    sw.Close();
                }
                else
                {
                    s2 = "";
                    var sw = new StreamWriter(newadmins, true, Encoding.Default);
                    sw.WriteLine(s2);
                    sw.Close();
                }

                sc = Microsoft.VisualBasic.FileSystem.Dir(ftpnewadmins, FileAttribute.Normal);
                s3 = "";
                if (sc != "")
                {
                    var sr = new StreamReader(ftpnewadmins, Encoding.Default);
                    while (!sr.EndOfStream)
                    {
                        line = sr.ReadLine();
                        if (Strings.InStr(Strings.LCase(line), "", CompareMethod.Binary) == 0)
                            s3 = s3 + "\r\n" + line;
                    }
                    // Same layout as the backup file: new entry first, then the kept lines.
                    s3 = "void" + '\u0002' + adminsteamid + s3;
                    sr.Close();
                    sr.Dispose();
                    var sw = new StreamWriter(ftpnewadmins, false, Encoding.Default);
                    sw.WriteLine(s3);
                    sw.Close();
                }
                else
                {
                    s3 = "void" + '\u0002' + adminsteamid;
                    var sw = new StreamWriter(ftpnewadmins, true, Encoding.Default);
                    sw.WriteLine(s3);
                    sw.Close();
                }
            }
            catch (Exception)
            {
                // Read by Button1_Click to suppress its success message.
                writefailed = true;
                Interaction.MsgBox("写入出错, 请重试一次就OK.", MsgBoxStyle.Critical);
            }
        }
    }
}
