/*
 * Tests TranslatorFull, which reads lang-code.ini files from the Languages folder beside the
 * program. The constructor writes a small test language, lang-tst.ini, and Dispose deletes it
 * along with the template lang-new.ini; the tests translate messages, formats and qualities with
 * the shipped English file, switch languages, translate a built window, fill choices and find ids
 * from shown text, and write a template for a new language. Keys for controls are the control
 * name, '@' and the form name, in a section per kind of control; a list view has a section of its
 * own holding its columns and its context menu items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GlacialComponents.Controls.GlacialListView;
using Tube_Downloader;
using Xunit;

public class TranslatorTests : IDisposable
{
    /// <summary>
    /// Static, because the window helper and the tests share the one folder beside the program.
    /// </summary>
    static string languages = Path.Combine(Application.StartupPath, "Languages");

    // a second language, with the entries of the window made below
    const string testLanguage = "[Format]\r\nF1=FLV\r\nF2=Video MP4\r\n[Quality]\r\nQ1=Vysoka\r\n[Messages]\r\nconverting=Prevadim\r\n" +
        "[Buttons]\r\nbuttonStart@FormMain=Go\r\nbuttonInTab@FormMain=In tab\r\ntoolStripButtonAdd@FormMain=Add\r\n" +
        "[Buttons Tool Tips]\r\ntoolStripButtonAdd@FormMain=Add a link\r\n" +
        "[Labels]\r\nlabelFolder@FormMain=Folder\r\nlabelInGroup@FormMain=Inside\r\ntoolStripLabelQuality@FormMain=Quality:\r\n" +
        "[CheckBoxes]\r\ncheckBoxOverwrite@FormMain=Overwrite\r\n[RadioButtons]\r\nradioButtonAll@FormMain=All\r\n" +
        "[GroupBoxes]\r\ngroupBoxOptions@FormMain=Options\r\n[TabPages]\r\ntabPageQueue@FormMain=Queue\r\n" +
        "[listViewVideos@FormMain]\r\ncolumnTitle=Title\r\nmenuFormat=Format\r\nmenuFlv=FLV video\r\n";

    public TranslatorTests()
    {
        // Written per test and deleted in Dispose, so every test sees the file as given here.
        File.WriteAllText(Path.Combine(languages, "lang-tst.ini"), testLanguage);
    }

    public void Dispose()
    {
        File.Delete(Path.Combine(languages, "lang-tst.ini"));
        File.Delete(Path.Combine(languages, "lang-new.ini"));
    }

    /// <summary>
    /// Builds a form whose control names match the test language's keys; the texts of the column,
    /// menu and tool strip items are set to their own names so untranslated items stay
    /// recognisable. The order of the added controls fixes the indexes 0 to 7 the tests read back.
    /// </summary>
    static Form window()
    {
        Form form = new Form();
        GroupBox group = new GroupBox { Name = "groupBoxOptions" };
        group.Controls.Add(new Label { Name = "labelInGroup" });
        TabControl tabs = new TabControl();
        TabPage page = new TabPage { Name = "tabPageQueue" };
        page.Controls.Add(new Button { Name = "buttonInTab" });
        tabs.TabPages.Add(page);
        GlacialListView list = new GlacialListView { Name = "listViewVideos", ContextMenuStrip = new ContextMenuStrip() };
        list.Columns.Add(new GLVColumn { Name = "columnTitle", Text = "columnTitle" });
        ToolStripMenuItem format = new ToolStripMenuItem { Name = "menuFormat", Text = "menuFormat" };
        format.DropDownItems.Add(new ToolStripMenuItem { Name = "menuFlv" });
        list.ContextMenuStrip.Items.Add(format);
        ToolStrip toolStrip = new ToolStrip();
        toolStrip.Items.Add(new ToolStripButton { Name = "toolStripButtonAdd", Text = "+", ToolTipText = "+" });
        toolStrip.Items.Add(new ToolStripLabel { Name = "toolStripLabelQuality", Text = "toolStripLabelQuality" });
        form.Controls.AddRange(new Control[] { new Button { Name = "buttonStart" }, new Label { Name = "labelFolder" },
            new CheckBox { Name = "checkBoxOverwrite" }, new RadioButton { Name = "radioButtonAll" }, group, tabs, list, toolStrip });
        return form;
    }

    [Fact]
    public void EnglishIsTranslatedFromTheShippedFile()
    {
        TranslatorFull translate = new TranslatorFull("eng");
        Assert.Equal("Converting finished", translate.translateMessage("converting finish"));
        // The translated text carries Environment.NewLine between its two sentences.
        Assert.Equal("The file already exists." + Environment.NewLine + "Do you want to overwrite it?", translate.translateMessage("file exists text"));
        // "f2" in lower case finds F2, so ids match regardless of case.
        Assert.Equal("MP4", translate.translateFormat("f2"));
        Assert.Equal("High", translate.translateQuality("Q1"));
        // An id with no entry gives "".
        Assert.Equal("", translate.translateQuality("Q9"));
        Assert.Equal("Video ID", translate.translateFileNamingComp("video ID"));
        Assert.Equal("My video", translate.getFileNamingSampleForComponent("Title"));
        // A component without a sample returns its own name.
        Assert.Equal("Size", translate.getFileNamingSampleForComponent("Size"));
        Assert.Equal("Downloading", translate.translateMessageForLogFile("downloading"));
        // An unknown id goes to the log file unchanged.
        Assert.Equal("not a message id", translate.translateMessageForLogFile("not a message id"));
        // The quality information is built from translated lines, each ending with a new line.
        Assert.StartsWith("Quality: 720p" + Environment.NewLine + "High definition" + Environment.NewLine + "Default format: MP4" + Environment.NewLine,
            VideoDownloadYouTube.downloadQualityStruct.HD720.getDownloadQualityInformation(translate));
    }

    [Fact]
    public void SwitchingLanguageTranslatesFromTheOldOne()
    {
        TranslatorFull translate = new TranslatorFull("eng");
        // "TST" in upper case still loads lang-tst.ini.
        translate.changeLanguage("TST");
        // The English text "mp4" matches MP4 regardless of case, gives id F2, and the new language
        // names F2 "Video MP4".
        Assert.Equal("Video MP4", translate.translateFormatFromOldLangToNewLang("mp4"));
        Assert.Equal("Vysoka", translate.translateQualityFromOldLangToNewLang("High"));
        Assert.Equal("Prevadim", translate.translateMessageFromOldLangToNewLang("Converting"));
        // Text that matches no entry of the old language gives "".
        Assert.Equal("", translate.translateMessageFromOldLangToNewLang("Nothing like it"));
        Assert.Equal("Prevadim", translate.translateMessage("converting"));
        // Messages for the log file stay English after the switch, while messages on screen use
        // the new language.
        Assert.Equal("Converting", translate.translateMessageForLogFile("converting"));
        translate.changeLanguage("eng");
        Assert.Equal("Converting", translate.translateMessage("converting"));
    }

    [Fact]
    public void WindowIsTranslated()
    {
        Form form = window();
        TranslatorFull translate = new TranslatorFull("tst");
        // The walk reaches nested controls: group box children, tab pages and their controls, list
        // view columns, context menu items and their drop-down items, and tool strip items with
        // their tool tips.
        translate.translateControls("FormMain", form.Controls);
        Assert.Equal(new[] { "Go", "Folder", "Overwrite", "All", "Options" }, form.Controls.Cast<Control>().Take(5).Select(c => c.Text));
        Assert.Equal("Inside", form.Controls[4].Controls[0].Text);
        TabPage page = ((TabControl)form.Controls[5]).TabPages[0];
        Assert.Equal("Queue", page.Text);
        Assert.Equal("In tab", page.Controls[0].Text);
        GlacialListView list = (GlacialListView)form.Controls[6];
        Assert.Equal("Title", list.Columns["columnTitle"].Text);
        ToolStripMenuItem format = (ToolStripMenuItem)list.ContextMenuStrip.Items[0];
        Assert.Equal("Format", format.Text);
        Assert.Equal("FLV video", format.DropDownItems[0].Text);
        ToolStrip toolStrip = (ToolStrip)form.Controls[7];
        Assert.Equal("Add", toolStrip.Items[0].Text);
        Assert.Equal("Add a link", toolStrip.Items[0].ToolTipText);
        Assert.Equal("Quality:", toolStrip.Items[1].Text);
        // translateLable takes form and control names apart, while translateButtonToolTip takes
        // the joined key.
        Assert.Equal("Folder", translate.translateLable("FormMain", "labelFolder"));
        Assert.Equal("Add a link", translate.translateButtonToolTip("toolStripButtonAdd@FormMain"));
        Assert.Equal("Title", translate.translateListViewColumName("columnTitle"));

        // English has no entries for this window: its list view, context menu and tool strip keep their own text
        form = window();
        translate = new TranslatorFull("eng");
        translate.translateControls("FormMain", form.Controls);
        list = (GlacialListView)form.Controls[6];
        Assert.Equal("columnTitle", list.Columns["columnTitle"].Text);
        Assert.Equal("menuFormat", list.ContextMenuStrip.Items[0].Text);
        toolStrip = (ToolStrip)form.Controls[7];
        Assert.Equal(new[] { "+", "+", "toolStripLabelQuality" }, new[] { toolStrip.Items[0].Text, toolStrip.Items[0].ToolTipText, toolStrip.Items[1].Text });
        // With no entry for the column, the lookup gives "".
        Assert.Equal("", translate.translateListViewColumName("columnTitle"));
    }

    [Fact]
    public void ChoicesAreFilledAndTheirIdsFound()
    {
        TranslatorFull translate = new TranslatorFull("eng");
        ComboBox box = new ComboBox();
        translate.addFormatItemsToComboBox(box);
        Assert.Equal(new[] { "FLV", "MP4", "3GP", "PSP" }, box.Items.Cast<string>());
        // Each fill replaces what the box held, so only the qualities are left.
        translate.addQualityItemsToComboBox(box);
        Assert.Equal(new[] { "High", "Medium", "Low", "Original" }, box.Items.Cast<string>());
        translate.addFileNamingItemsToComboBox(box);
        Assert.Equal(new[] { "User name", "Title", "Timestamp", "Video ID" }, box.Items.Cast<string>());

        List<string> clicked = new List<string>();
        ToolStripMenuItem item = new ToolStripMenuItem();
        translate.addFormatToContextMenueItem(item, (sender, e) => clicked.Add(((ToolStripItem)sender).Text));
        // The quality list replaces the formats added to the same item, leaving four entries.
        translate.addQualityToContextMenueItem(item, (sender, e) => clicked.Add(((ToolStripItem)sender).Text));
        Assert.Equal(4, item.DropDownItems.Count);
        // The click runs the handler with the clicked item as sender, so its text is recorded.
        item.DropDownItems[1].PerformClick();
        Assert.Equal(new[] { "Medium" }, clicked);

        // Reverse lookups match shown text regardless of case: "mp4" gives F2, "Done" gives done,
        // and text with no entry gives "".
        Assert.Equal("F2", translate.getFormatIdFromDictionary("mp4"));
        Assert.Equal("Q3", translate.getQualityIdFromDictionary("Low"));
        Assert.Equal("done", translate.getMessageIdFromDictionary("Done"));
        Assert.Equal("", translate.getFormatIdFromDictionary("AVI"));
        // "FLV Video" finds the entry "FLV video" of the list view section, again regardless of
        // case.
        Assert.Equal("menuFlv", new TranslatorFull("tst").getListViewElementIdFromDictionary("FLV Video"));
    }

    [Fact]
    public void TemplateForANewLanguageHoldsEveryEntry()
    {
        // The paths use backslashes as Settings.ReadSectionArray receives them here.
        string file = Application.StartupPath + @"\Languages\lang-new.ini", english = Application.StartupPath + @"\Languages\lang-eng.ini";
        TranslatorFull translate = new TranslatorFull("eng");
        // Keys are written in the order the controls are walked; tool strip items get no Buttons
        // or Labels keys, and in the list view section the context menu items come before the
        // column.
        translate.addControlsToTranslateFile("lang-new", "FormMain", window().Controls);
        translate.addMessagesToTranslateFile("lang-new");
        translate.addFileNamingComponentsToTranslateFile("lang-new");
        translate.addQualityAndFormatToTranslateFile("lang-new");
        Assert.Equal(new[] { "buttonStart@FormMain", "buttonInTab@FormMain" }, Settings.ReadSectionArray(file, "Buttons"));
        Assert.Equal(new[] { "buttonStart@FormMain", "buttonInTab@FormMain" }, Settings.ReadSectionArray(file, "Buttons Tool Tips"));
        Assert.Equal(new[] { "labelFolder@FormMain", "labelInGroup@FormMain" }, Settings.ReadSectionArray(file, "Labels"));
        Assert.Equal(new[] { "checkBoxOverwrite@FormMain" }, Settings.ReadSectionArray(file, "CheckBoxes"));
        Assert.Equal(new[] { "groupBoxOptions@FormMain" }, Settings.ReadSectionArray(file, "GroupBoxes"));
        Assert.Equal(new[] { "tabPageQueue@FormMain" }, Settings.ReadSectionArray(file, "TabPages"));
        Assert.Equal(new[] { "menuFormat", "menuFlv", "columnTitle" }, Settings.ReadSectionArray(file, "listViewVideos@FormMain"));
        // Message, naming, quality and format sections hold the same keys as English; order is
        // ignored.
        foreach (string section in new[] { "Messages", "File Naming", "File Naming Sample", "Quality", "Format" })
            Assert.Equal(Settings.ReadSectionArray(english, section).OrderBy(s => s), Settings.ReadSectionArray(file, section).OrderBy(s => s));
        // "" rather than "default" shows the key is present with an empty value for the translator
        // to fill.
        Assert.Equal("", Settings.ReadString(file, "Format", "F1", "default"));
    }
}
