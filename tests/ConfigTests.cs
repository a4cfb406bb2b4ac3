/*
 * Tests the static Config class against the config.xml beside the test binary. The constructor
 * snapshots that file and Dispose writes it back, so each test may rewrite it freely. Config keeps
 * its values in static members shared between tests, so some tests set a value first to show that
 * loading overwrites it. The cases cover reading the shipped values, a save-and-reload round trip
 * that keeps unknown content, the default for a missing attribute, and the failure when the
 * console node is absent.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using FenleLin.Helper;
using Xunit;

// Each test puts the shipped config.xml back when it ends.
public class ConfigTests : IDisposable
{
    private readonly string m_File = Path.Combine(Application.StartupPath, "config.xml");
    private readonly string m_Shipped;

    public ConfigTests()
    {
        m_Shipped = File.ReadAllText(m_File);
    }

    public void Dispose()
    {
        File.WriteAllText(m_File, m_Shipped);
    }

    [Fact]
    public void Load_ReadsShippedFile()
    {
        Config.Load_Config();
        Assert.Equal(5, Config.ThreadCount);
        Assert.Equal("index", Config.IndexDirectory);
        Assert.Equal("cache", Config.CacheDirectory);
        Assert.True(Config.EnableCache);
        Assert.Equal(new ArrayList { "http://localhost/" }, Config.JobList);
        Assert.Equal(new ArrayList { ".PDF", ".DOC" }, Config.FileTypes);
        Assert.False(Config.ConsoleFileOut);
        Assert.True(Config.ConsoleProcessURL);
    }

    [Fact]
    public void Save_WritesValuesBackAndKeepsOthers()
    {
        // The extra attribute and element let the test show that saving keeps content Config does
        // not read.
        File.WriteAllText(m_File, m_Shipped.Replace("<normal ", "<normal note=\"kept\" ")
            .Replace("</fenlelin>", "<extra>x</extra></fenlelin>"));
        Config.Load_Config();
        Config.ThreadCount = 9;
        Config.AutoUpdateIndex = true;
        // The ampersands here check that values are escaped on save and come back unchanged on
        // load.
        Config.CacheTemplate = "t&.htm";
        Config.JobList = new ArrayList { "http://a.com/?x=1&y=2", "http://b.com/" };
        Config.FileTypes = new ArrayList { ".txt", ".Htm" };
        Config.ConsoleFileOut = true;
        Config.Save_Config();

        // Resetting these first proves that the reload below, not leftover static values, supplies
        // them.
        Config.ThreadCount = 0;
        Config.AutoUpdateIndex = false;
        Config.Load_Config();
        Assert.Equal(9, Config.ThreadCount);
        Assert.True(Config.AutoUpdateIndex);
        Assert.Equal("t&.htm", Config.CacheTemplate);
        Assert.Equal(new ArrayList { "http://a.com/?x=1&y=2", "http://b.com/" }, Config.JobList);
        // File types come back upper-cased, so ".Htm" reads as ".HTM".
        Assert.Equal(new ArrayList { ".TXT", ".HTM" }, Config.FileTypes);
        Assert.True(Config.ConsoleFileOut);
        string saved = File.ReadAllText(m_File);
        Assert.Contains("note=\"kept\"", saved);
        Assert.Contains("<extra>x</extra>", saved);
    }

    [Fact]
    public void Load_WithoutAutoUpdateIndex_DefaultsToFalse()
    {
        // With the attribute removed, loading resets the earlier true to false.
        File.WriteAllText(m_File, m_Shipped.Replace("autoupdateindex=\"False\"", ""));
        Config.AutoUpdateIndex = true;
        Config.Load_Config();
        Assert.False(Config.AutoUpdateIndex);
    }

    [Fact]
    public void Load_WithoutConsoleNode_Throws()
    {
        // With the console element renamed, its lookup finds no node and loading fails with a
        // NullReferenceException.
        File.WriteAllText(m_File, m_Shipped.Replace("<console ", "<other "));
        Assert.Throws<NullReferenceException>(() => Config.Load_Config());
    }
}
