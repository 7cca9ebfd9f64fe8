using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using WindowsApplication1;
using Xunit;

public class Form1Tests
{
    static readonly Encoding Gbk = Encoding.GetEncoding(936);
    static readonly string Users = Path.Combine(Application.StartupPath, "simple_server", "cfg", "users.simple.txt");
    static readonly string Bak = Path.Combine(Application.StartupPath, "bak", "users.simple.txt");
    static readonly string Ftp = Path.Combine(Application.StartupPath, "ftpserver", "simple_server", "cfg", "newadmins.txt");
    const string Ann = "\"Ann\"\\{\"identity\" \"admin\"} // STEAM_1:0:7\"";

    // xunit's runner starts a Task.Delay just as the process ends. Under Mono, the first timer
    // set up while the runtime shuts down can abort the process (SIGABRT) after all tests passed,
    // so the timer is set up once here.
    static Form1Tests() => System.Threading.Tasks.Task.Delay(1).Wait();

    static Control Find(Form form, string name) => form.Controls.Find(name, true)[0];

    // Gives users.simple.txt the lines (in code page 936) and both lists one old entry.
    static void WriteFiles(params string[] users)
    {
        File.WriteAllLines(Users, users, Gbk);
        File.WriteAllText(Bak, "void\u0002STEAM_0:0:9\r\n");
        File.WriteAllText(Ftp, "void\u0002STEAM_0:0:9\r\n");
    }

    // Lines of users.simple.txt read strictly as code page 936, a byte order mark taken as no hint.
    static string[] UsersLines()
    {
        using (var reader = new StreamReader(Users, Gbk, false))
            return reader.ReadToEnd().Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.None);
    }

    static string Snapshot() =>
        (File.Exists(Users) ? string.Join("|", UsersLines()) : "<none>") + File.ReadAllText(Bak) + File.ReadAllText(Ftp);

    // Creates and shows a Form1 as the start does.
    static Form1 Open()
    {
        var form = new Form1();
        form.Show();
        return form;
    }

    // Clicks a button of the form, types each answer into the next InputBox (Cancel once none is
    // left) and closes each message box. Returns the message box texts, read from the msgbox_text
    // field of Mono's MessageBoxForm.
    static List<string> Click(Form1 form, string button, params string[] answers)
    {
        var left = new Queue<string>(answers);
        var boxes = new List<string>();
        var handled = new HashSet<Form>();
        var message = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
            .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        using (var timer = new Timer { Interval = 20 })
        {
            timer.Tick += (s, e) =>
            {
                foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Visible && handled.Add(f)).ToList())
                {
                    if (dialog.GetType() == message.DeclaringType)
                        boxes.Add((string)message.GetValue(dialog));
                    else if (left.Count > 0)
                    {
                        dialog.Controls.OfType<TextBox>().Single().Text = left.Dequeue();
                        ((Button)dialog.AcceptButton).PerformClick();
                        continue;
                    }
                    dialog.Close();
                }
            };
            timer.Start();
            ((Button)Find(form, button)).PerformClick();
        }
        return boxes;
    }

    [Fact]
    public void MainWindowOpensWithTheTextsOfForm1Load()
    {
        using (var form = new Form1())
        {
            // The designer sets the same texts, so they are cleared to see Form1_Load set them.
            foreach (var name in new[] { "Label1", "Button1", "Button2", "TextBox1", "RadioButton2" })
                Find(form, name).Text = "";
            form.Show();
            Assert.True(form.Visible);
            Assert.Equal("L4D2管理员添加工具", form.Text);
            Assert.Equal("服务器未安装", Find(form, "Label1").Text);
            Assert.Equal("服务器安装", Find(form, "Button1").Text);
            Assert.Equal("添加管理员帐号", Find(form, "Button2").Text);
            Assert.Equal("请填写正确的STEAM ID", Find(form, "TextBox1").Text);
            Assert.Equal("ftp协议服务器", Find(form, "RadioButton2").Text);
        }
    }

    [Fact]
    public void Button1OnTheLocalServerReplacesTheAdminLineAndHeadsBothLists()
    {
        WriteFiles("\"Tom\"\\{\"identity\" \"admin\"} // STEAM_0:0:9\"", "", Ann);

        using (var form = Open())
        {
            Assert.Equal("服务器管理员 \"Tom\" 添加成功 赶快享受吧! :)", Click(form, "Button1", "Tom", " STEAM_1:0:1 ").Single());
            Assert.Equal("安装服务器管理员 \"Tom\"", Find(form, "Label1").Text);
        }
        Assert.Equal(new[] { "", Ann, "\"Tom\"\\{\"identity\" \"admin\"} // STEAM_1:0:1\"", "" }, UsersLines());
        Assert.Equal("void\u0002STEAM_1:0:1", File.ReadAllLines(Bak)[0]);
        Assert.Equal("void\u0002STEAM_1:0:1", File.ReadAllLines(Ftp)[0]);
    }

    [Fact]
    public void Button1OnTheFtpServerAsksOnlyTheIdAndLeavesUsersAlone()
    {
        WriteFiles(Ann);

        using (var form = Open())
        {
            ((RadioButton)Find(form, "RadioButton2")).Checked = true;
            Assert.Equal("服务器管理员添加成功 赶快享受吧!", Click(form, "Button1", "STEAM_1:0:2").Single());
        }
        Assert.Equal(new[] { Ann, "" }, UsersLines());
        Assert.Equal("void\u0002STEAM_1:0:2", File.ReadAllLines(Ftp)[0]);
    }

    [Fact]
    public void Button2ReplacesTheIdentityLineOfTheIdInCodePage936()
    {
        WriteFiles("\"STEAM_1:0:1\"\\{\"identity\" \"MyIdentity\"} 年度赞助用户 [Old\"", Ann);

        using (var form = Open())
        {
            Find(form, "TextBox1").Text = "STEAM_1:0:1";
            Assert.Equal("添加 \"STEAM_1:0:1\" 为管理员 并添加赞助标签 Bob", Click(form, "Button2", "Bob").Single());
        }
        Assert.Equal(new[] { "", Ann, "\"STEAM_1:0:1\"\\{\"identity\" \"MyIdentity\"} 年度赞助用户 [Bob\"", "" }, UsersLines());
    }

    [Fact]
    public void InvalidInputWritesNothing()
    {
        WriteFiles(Ann);
        var before = Snapshot();

        using (var form = Open())
        {
            Assert.Equal("请填写正确的STEAM ID", Click(form, "Button2", "Bob").Single());
            Assert.Equal("无效输入", Click(form, "Button1", "", "STEAM_1:0:1").Single());
            Assert.Equal("无效的STEAM ID", Click(form, "Button1", "Tom", "").Single());
        }
        Assert.Equal(before, Snapshot());
    }

    [Fact]
    public void MissingUsersFileEndsInTheErrorBox()
    {
        WriteFiles();
        File.Delete(Users);
        var before = Snapshot();

        using (var form = Open())
        {
            Assert.Equal("写入出错, 请重试一次就OK.", Click(form, "Button1", "Tom", "STEAM_1:0:1").Single());
            Find(form, "TextBox1").Text = "STEAM_1:0:1";
            Assert.Equal("写入出错, 请重试一次就OK.", Click(form, "Button2", "Bob").Single());
        }
        Assert.Equal(before, Snapshot());
        WriteFiles();
    }
}
