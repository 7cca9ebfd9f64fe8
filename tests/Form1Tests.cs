using System.Windows.Forms;
using WindowsApplication1;
using Xunit;

public class Form1Tests
{
    static Control Find(Form form, string name) => form.Controls.Find(name, true)[0];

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
}
