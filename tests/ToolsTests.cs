/*
 * Unit tests that pin the exact outputs of the Tools string and URL helpers and of the input
 * dialog. The dialog test runs a real modal form and answers it from a WinForms timer, so the test
 * thread can stay blocked inside the show call.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FenleLin.Helper;
using Xunit;

public class ToolsTests
{
    [Fact]
    public void FormatFilename_ReplacesUnsafeCharactersAndLowerCases()
    {
        // "A.com" is lower-cased and each of / : ? + becomes an underscore, while = and . stay.
        Assert.Equal("http___a.com_x_y=1_2", Tools.formatFilename("http://A.com/x?y=1+2"));
        // Each of the ten characters maps to its own underscore.
        Assert.Equal("__________", Tools.formatFilename("\\/:*?\"<>|+"));
    }

    [Fact]
    public void IsValidIFilter_AcceptsDotAndLettersOnly()
    {
        Assert.True(Tools.IsValidIFilter(".pdf"));
        // A second dot or a missing leading dot fails, and an empty string throws rather than
        // returning false.
        Assert.False(Tools.IsValidIFilter(".tar.gz"));
        Assert.False(Tools.IsValidIFilter("pdf"));
        Assert.Throws<ArgumentOutOfRangeException>(() => Tools.IsValidIFilter(""));
    }

    [Fact]
    public void GetLengthText_CutsOnlyLongerText()
    {
        // Longer text keeps its first three characters plus the suffix; text exactly at the limit
        // is returned unchanged.
        Assert.Equal("abc...", Tools.GetLengthText("abcdef", 3, "..."));
        Assert.Equal("abc", Tools.GetLengthText("abc", 3, "..."));
    }

    [Fact]
    public void GetUrlName_GivesLastPartOrWholeRoot()
    {
        // A URL with no path segment gives the whole address; otherwise only the last segment is
        // returned.
        Assert.Equal("http://a.com/", Tools.GetUrlName(new Uri("http://a.com/")));
        Assert.Equal("page.htm", Tools.GetUrlName(new Uri("http://a.com/dir/page.htm")));
    }

    [Fact]
    public void GetEncoding_ReadsCharsetUpperCased()
    {
        Assert.Equal("GB2312", Tools.GetEncoding("<meta content=\"text/html; charset=gb2312\">"));
        Assert.Equal("UTF-8", Tools.GetEncoding("<meta charset=\"utf-8\">"));
        // Single quotes work as well as double ones, and no charset gives an empty string.
        Assert.Equal("GB2312", Tools.GetEncoding("<meta content='text/html; charset=gb2312'>"));
        Assert.Equal("", Tools.GetEncoding("<meta content=\"text/html\">"));
    }

    [Fact]
    public void GetString_JoinsWithoutTrailingSeparator()
    {
        // The separator appears only between items, so one item gives just that item.
        Assert.Equal("x;y;z", Tools.GetString(new string[] { "x", "y", "z" }, ";"));
        Assert.Equal("x", Tools.GetString(new string[] { "x" }, ";"));
    }

    // Answers the open dialog: records its text, types p_Answer and presses OK.
    private static string AnswerDialog(Func<string> p_Show, string p_Answer, out string p_Shown)
    {
        string shown = null;
        // A Windows Forms timer ticks on the message loop that the modal dialog pumps while p_Show
        // blocks, which lets the handler reach the open form.
        Timer timer = new Timer();
        timer.Interval = 200;
        timer.Tick += delegate
        {
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault();
            // The last open form is taken as the dialog; a tick that comes before it is visible
            // waits for the next one, 200 ms later.
            if (form == null || !form.Visible)
                return;
            // Stopping first keeps a later tick from answering a second time.
            timer.Stop();
            TextBox box = form.Controls.OfType<TextBox>().First();
            shown = box.Text;
            box.Text = p_Answer;
            // Clicking the accept button closes the dialog, so p_Show returns the typed text.
            form.AcceptButton.PerformClick();
        };
        timer.Start();
        string result = p_Show();
        timer.Dispose();
        // shown is read only after p_Show returns, by which time the tick has filled it in.
        p_Shown = shown;
        return result;
    }

    [Fact]
    public void ShowInputMessageBox_ShowsDefaultAndReturnsEntry()
    {
        string shown;
        Assert.Equal("http://b.com/",
            AnswerDialog(() => Tools.ShowInputMessageBox("URL", "Job", "http://a.com/", 10, 10), "http://b.com/", out shown));
        Assert.Equal("http://a.com/", shown);
        // The overload without coordinates is checked the same way.
        Assert.Equal("second",
            AnswerDialog(() => Tools.ShowInputMessageBox("URL", "Job", "first"), "second", out shown));
        Assert.Equal("first", shown);
    }
}
