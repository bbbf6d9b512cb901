using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The HTTP test window posts its login form and lists the answer's headers and cookies.
/// </summary>
public class HttpTestFormTests
{
    [Fact]
    public void SetGetPostsTheLoginAndListsTheAnswer()
    {
        using (HttpTestForm form = new HttpTestForm())
        using (LocalServer server = new LocalServer(Encoding.UTF8.GetBytes("hello")))
        {
            form.Show();
            form.Controls["txtUrl"].Text = server.Url + "login";
            form.Controls["txtUsername"].Text = "anna";
            form.Controls["txtPassword"].Text = "se&cret=1+2";
            ((Button)form.Controls["btnSetGet"]).PerformClick();

            Assert.Equal("username=anna&password=se%26cret%3d1%2b2&submit_login=submit", server.Received);
            ListBox list = (ListBox)form.Controls["listBox"];
            Assert.Contains("Content-Length:5", list.Items.Cast<object>());
            Assert.Contains("session:42", list.Items.Cast<object>());
        }
    }
}
