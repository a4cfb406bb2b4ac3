/*
 * Exercises XMLConsole by loading literal XML through loadString and addressing nodes with
 * slash-separated paths. Results are checked through DocumentXml and the getters, so each test
 * shows how text, markup and attribute values are escaped, defaulted or filtered.
 */
using System;
using System.Collections;
using System.IO;
using FenleLin.Helper;
using Xunit;

public class XMLConsoleTests
{
    private static XMLConsole Load(string p_Xml)
    {
        XMLConsole doc = new XMLConsole();
        doc.loadString(p_Xml);
        return doc;
    }

    [Fact]
    public void Document_RoundTripsThroughFile()
    {
        // The temporary file is deleted in finally, so a failed assertion leaves nothing behind.
        string file = Path.GetTempFileName();
        try
        {
            Load("<root><a x=\"1\">t</a></root>").saveDocument(file);
            XMLConsole doc = new XMLConsole();
            doc.loadFile(file);
            Assert.Equal("<root><a x=\"1\">t</a></root>", doc.DocumentXml);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void Attributes_ReplaceReadAndDefault()
    {
        XMLConsole doc = Load("<root><a x=\"1\" /></root>");
        doc.setAttribute("root/a", "x", "2");
        Assert.Equal("<root><a x=\"2\" /></root>", doc.DocumentXml);
        Assert.Equal("2", doc.getAttribute("root/a", "x"));
        // A missing attribute reads as an empty string or as the given default, the default is
        // ignored when the attribute exists, and a missing node throws.
        Assert.Equal("", doc.getAttribute("root/a", "y"));
        Assert.Equal("d", doc.getAttribute("root/a", "y", "d"));
        Assert.Equal("2", doc.getAttribute("root/a", "x", "d"));
        Assert.Throws<NullReferenceException>(() => doc.getAttribute("root/b", "x"));
    }

    [Fact]
    public void NodeTextAndXml_SetAndGet()
    {
        XMLConsole doc = Load("<root><a /></root>");
        doc.setNodeText("root/a", "x<y");
        Assert.Equal("x<y", doc.getNodeText("root/a"));
        // Text set with setNodeText is escaped in the node's XML but read back raw.
        Assert.Equal("x&lt;y", doc.getNodeXml("root/a"));
        doc.setNodeXml("root/a", "<b>c</b>");
        // After markup is set, getNodeText returns the text inside it, here "c".
        Assert.Equal("<b>c</b>", doc.getNodeXml("root/a"));
        Assert.Equal("c", doc.getNodeText("root/a"));
    }

    [Fact]
    public void NodeTextList_EncodesAndReadsInEachFormat()
    {
        XMLConsole doc = Load("<root><list><old /></list></root>");
        doc.setNodeTextList("root/list", "url", new ArrayList { "a&b", "", "Cd" });
        // The old child is replaced by one url element per item with & escaped, and an empty item
        // still gets an element.
        Assert.Equal("<url>a&amp;b</url><url></url><url>Cd</url>", doc.getNodeXml("root/list"));
        doc.setNodeXml("root/list", doc.getNodeXml("root/list") + "<!-- <url>old</url> -->");
        // Reading skips the commented url and the empty one; mode 1 upper-cases each entry and
        // mode 2 lower-cases it.
        Assert.Equal(new ArrayList { "a&b", "Cd" }, doc.getNodeTextList("root/list"));
        Assert.Equal(new ArrayList { "A&B", "CD" }, doc.getNodeTextList("root/list", 1));
        Assert.Equal(new ArrayList { "a&b", "cd" }, doc.getNodeTextList("root/list", 2));
    }
}
