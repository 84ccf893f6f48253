/*
 * Loads every lang-*.ini file under the application's Languages folder into per-language tables of
 * id/text pairs, with one list per INI section, and uses the selected language to set texts on
 * Windows Forms controls, menus and combo boxes. The constructor builds all tables once and
 * records the index of the requested language and of English. changeLanguage moves the current
 * index and keeps the previous one, so the old-to-new methods can map a displayed text back to its
 * id in the old language and forward into the current one. Lookups are linear searches that return
 * an empty string on a miss, and translateControls then leaves a control's text unchanged. The
 * add...ToTranslateFile methods go the other way: they walk a form's controls and write keys with
 * empty values into an INI file as a template.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using GlacialComponents.Controls.GlacialListView;


namespace Tube_Downloader
  {
  /// <summary>
  /// Holds one dictionary per language file and three indices into langDictionarys (current,
  /// previous and English); every public lookup picks its table through one of them.
  /// </summary>
  public class TranslatorFull
    {
    /// <summary>
    /// All tables for one language; as a struct it is copied on assignment, while its List fields,
    /// being reference types, are shared by the copies.
    /// </summary>
    public struct dictionary
      {
      /// <summary>
      /// One entry: id is the INI key and text is its value as shown to the user.
      /// </summary>
      public struct word
        {
        public string text;
        public string id;
        }

       public string language;
       /// <summary>
       /// Each list mirrors one INI section, in the order Settings.ReadSection returns the keys;
       /// forward lookups return the first entry whose id matches.
       /// </summary>
       public List<word> messagesTranslation;
       public List<word> fileNamingTranslation;
       /// <summary>
       /// Keys here are fileNamingTranslation ids with " sample" appended, which is the form
       /// getFileNamingSampleForComponent searches for.
       /// </summary>
       public List<word> fileNamingSample;
       public List<word> qualityTranslation;
       public List<word> formatTranslation;
       public List<word> buttonsTranslation;
       public List<word> labelsTranslation;
       public List<word> checkBoxesTranslation;
       public List<word> radioButtonsTranslation;
       public List<word> groupBoxesTranslation;
       public List<word> tabPagesTranslation;
       /// <summary>
       /// Merges every section whose name contains "listView", so its ids are bare column and menu
       /// item names with no window suffix.
       /// </summary>
       public List<word> listViewsTranslation;
       public List<word> buttonsToolTipsTranslation;
       public List<word> downloadQualityInformationTranslation;

       /// <summary>
       /// Reads every key of one section from Languages\lang-&lt;lang&gt;.ini and pairs each key
       /// with its value, in key order.
       /// </summary>
       private List<dictionary.word> createSectionTranslation(string lang, string section)
         {
         string[] cn = { "\r\n" };
         List<dictionary.word> ltmp = new List<dictionary.word>();
         // The section's keys arrive as one CRLF-separated string; RemoveEmptyEntries drops blank
         // lines and a trailing separator, so an empty result gives an empty list.
         string[] s = Settings.ReadSection(Application.StartupPath + @"\Languages\lang-" + lang + ".ini", section).Split(cn, StringSplitOptions.RemoveEmptyEntries);
         foreach (string key in s)
           {
           dictionary.word w = new dictionary.word();
           w.id = key;
           // A value sits on one INI line, so the two-character escapes \r\n inside it become a
           // real line break; a key with no value yields "" (the default), which lookups treat the
           // same as a missing key.
           w.text = Settings.ReadString(Application.StartupPath + @"\Languages\lang-" + lang + ".ini", section, key, "").Replace(@"\r\n", System.Environment.NewLine);
           ltmp.Add(w); //just copy the struct.
           }
         return ltmp;
         }

       /// <summary>
       /// Fills each table from this language's INI file, one fixed section per list, and stores
       /// the code that changeLanguage compares against. The list view table is gathered instead
       /// from every section whose name contains "listView" (a case-sensitive match), because those
       /// sections are named after a control and window rather than a fixed name.
       /// </summary>
       public void createDictionary(string lang)
         {
         language = lang;
         //download information
         downloadQualityInformationTranslation = createSectionTranslation(lang, "Download Quality");
         //Format translation dictionary
         formatTranslation = createSectionTranslation(lang, "Format");
         //Quality translation dictionary
         qualityTranslation = createSectionTranslation(lang, "Quality");
         //File naming translation dictionary
         fileNamingTranslation = createSectionTranslation(lang, "File Naming");
         //File naming sample dictionary
         fileNamingSample = createSectionTranslation(lang, "File Naming Sample");
         //Buttons translation dictionary
         buttonsTranslation = createSectionTranslation(lang, "Buttons");
         //Buttons Tool Tips translation dictionary
         buttonsToolTipsTranslation = createSectionTranslation(lang, "Buttons Tool Tips");
         //Labels translation dictionary
         labelsTranslation = createSectionTranslation(lang, "Labels");
         //CheckBoxes translation dictionary
         checkBoxesTranslation = createSectionTranslation(lang, "CheckBoxes");
         //RadioButtons translation dictionary
         radioButtonsTranslation = createSectionTranslation(lang, "RadioButtons");
         //GroupBoxes translation dictionary
         groupBoxesTranslation = createSectionTranslation(lang, "GroupBoxes");
         //TabPages translation dictionary
         tabPagesTranslation = createSectionTranslation(lang, "TabPages");
         //ListViews translation dictionary
         string[] cn = { "\r\n" };
         // ReadSections returns all section names as CRLF-separated text, which is split the same
         // way as the keys.
         string[] lviews = Settings.ReadSections(Application.StartupPath + @"\Languages\lang-" + lang + ".ini").Split(cn, StringSplitOptions.RemoveEmptyEntries);
         foreach (string lview in lviews)
           {
           if (lview.Contains("listView"))
             {
             // The field starts out null on a new struct, so the first matching section creates
             // the list and later ones are appended; duplicate names from different sections are
             // all kept and lookups return the earliest. If no section matches, the field stays
             // null.
             if (listViewsTranslation == null)
               listViewsTranslation = createSectionTranslation(lang, lview);
             else
               listViewsTranslation.AddRange(createSectionTranslation(lang, lview));
             }
           }
         //Messages translation dictionary
         messagesTranslation = createSectionTranslation(lang, "Messages");
         }

      }

    /// <summary>
    /// Code as passed to the constructor or the last changeLanguage call, not upper-cased.
    /// </summary>
    public string lang;
    /// <summary>
    /// Current dictionary index; stays 0 (the first file found) when no file matches the requested
    /// language.
    /// </summary>
    int langPoz=0;
    /// <summary>
    /// Index that was current before the last changeLanguage call; only the FromOldLangToNewLang
    /// methods read it, and before any switch it is 0.
    /// </summary>
    int oldLangPoz=0;
    /// <summary>
    /// Index of the dictionary whose code upper-cases to ENG, used for log messages; 0 when there
    /// is none.
    /// </summary>
    int engLangPoz=0;
    /// <summary>
    /// One entry per lang-*.ini file in Directory.GetFiles order; stays null when the Languages
    /// folder does not exist, so every lookup depends on that folder being present.
    /// </summary>
    public List<TranslatorFull.dictionary> langDictionarys;

    /// <summary>
    /// Every language file is read here once, so later language switches only move an index and
    /// read no files.
    /// </summary>
    public TranslatorFull(string lang)
      {
      this.lang = lang;
      if (Directory.Exists(Application.StartupPath + @"\Languages"))
        {
        // Created only inside this branch, after the folder check.
        langDictionarys = new List<TranslatorFull.dictionary>();
        //for each lang file -> create a dictionary
        string[] file_entries = System.IO.Directory.GetFiles(Application.StartupPath + @"\Languages", "lang-*.ini", SearchOption.TopDirectoryOnly);
        foreach (string file in file_entries)
          {          
          // Extracts the language code from the path: Remove drops the four-character ".ini", and
          // Substring skips the last separator plus "lang-" (six characters). Example:
          // ...\Languages\lang-eng.ini becomes ...\Languages\lang-eng, then eng, then ENG.
          string lng = file.Remove(file.Length - 4).Substring(file.LastIndexOfAny(new char[] { '\\', '/' }) + 6).ToUpper();
          // Count before the Add is the index the new dictionary is about to receive.
          if (lng=="ENG") engLangPoz = langDictionarys.Count;
            // Both sides are upper-cased, so the requested code matches regardless of case.
            if (lng == lang.ToUpper()) langPoz = langDictionarys.Count;
          // d is filled completely before Add stores its copy; changes made to d after the Add
          // would not reach the stored entry.
          TranslatorFull.dictionary d=new dictionary(); d.createDictionary(lng);
          langDictionarys.Add(d);          
          }
        }
      }

    /// <summary>
    /// Switches the current dictionary by index and saves the previous index first, so the
    /// old-to-new conversions can still read the language that was shown. When no dictionary
    /// matches, lang still changes but langPoz stays the same, so the old and new indices become
    /// equal and conversions return texts in the unchanged language.
    /// </summary>
    public void changeLanguage(string newLanguage)
      {
      lang = newLanguage;
      oldLangPoz = langPoz;
      for (int i = 0; i < langDictionarys.Count; i++)
        {
        // Stored codes are upper-case, so only the argument needs upper-casing.
        if (langDictionarys[i].language == newLanguage.ToUpper())
          {
          langPoz = i;
          return;
          }
        }
      }

    /// <summary>
    /// Linear, case-insensitive search by id that returns the first match's text, or "" when the id
    /// is absent or has an empty value.
    /// </summary>
    string translate(string id, List<TranslatorFull.dictionary.word> list)
      {
      foreach (TranslatorFull.dictionary.word w in list)
        {
        if (w.id.ToLower() == id.ToLower()) return w.text;
        }
      return "";
      } 
    public string translateDownloadQualityInformation(string id)
      {
      return translate(id, langDictionarys[langPoz].downloadQualityInformationTranslation);
      }
    /// <summary>
    /// Always reads the English message table, whatever the current language, and falls back to the
    /// id itself; for example, an id "done" with no ENG entry is logged as "done".
    /// </summary>
    public string translateMessageForLogFile(string id)
      {
      string value=translate(id, langDictionarys[engLangPoz].messagesTranslation);
      if (value.Length == 0)
        return id;
      else
        return value;
      }
    /// <summary>
    /// Unlike the log variant, a missing id yields "" rather than the id.
    /// </summary>
    public string translateMessage(string id)
      {
      return translate(id, langDictionarys[langPoz].messagesTranslation);
      }
    public string translateQuality(string id)
      {
      return translate(id, langDictionarys[langPoz].qualityTranslation);
      }
    public string translateFormat(string id)
      {
      return translate(id, langDictionarys[langPoz].formatTranslation);
      }
    public string translateFileNamingComp(string id)
      {
      return translate(id, langDictionarys[langPoz].fileNamingTranslation);
      }
    public string translateButtonToolTip(string id)
      {
      return translate(id, langDictionarys[langPoz].buttonsToolTipsTranslation);
      }
    /// <summary>
    /// Keys have the form controlName@formName, the same form that translateControls and
    /// addControlsToTranslateFile build.
    /// </summary>
    public string translateLable(string formName, string lableName)
      {
      return translate(lableName+"@"+formName, langDictionarys[langPoz].labelsTranslation);
      }
    /// <summary>
    /// Column names are looked up in the merged listView table without a window suffix.
    /// </summary>
    public string translateListViewColumName(string columnName)
      {
      return translate(columnName, langDictionarys[langPoz].listViewsTranslation);
      }
    /// <summary>
    /// Maps a displayed file naming text back to its id, then looks up id + " sample". Example: if
    /// the current language shows "Title" for id title, the sample is read from key "title sample".
    /// If the reverse step finds nothing, the key becomes " sample"; when no sample matches, the
    /// component text itself is returned.
    /// </summary>
    public string getFileNamingSampleForComponent(string fileNamingComponent)
      {
      string id=getFileComponentIdFromDictionary(fileNamingComponent)+" sample";
      foreach (TranslatorFull.dictionary.word w in langDictionarys[langPoz].fileNamingSample)
        {
        // Exact, case-sensitive comparison, unlike translate.
        if (w.id ==id) return w.text;
        }
      return fileNamingComponent;
      }

    /// <summary>
    /// Sets the text of each context menu item and its drop-down sub-items from the merged listView
    /// table, keyed by item name; items without a translation keep their current text.
    /// </summary>
    void translateContextMenuItems(ContextMenuStrip cms)
      {
      string transl;
      foreach (ToolStripItem tsi in cms.Items)
        {
        transl = translate(tsi.Name, langDictionarys[langPoz].listViewsTranslation);  
        // The string indexer finds an item by name, so if two items share a name, the first one is
        // changed.
        if (transl != "") cms.Items[tsi.Name].Text = transl;
        // Items that are not ToolStripMenuItem, such as separators, make the cast throw; the empty
        // catch skips them and the loop goes on. An exception partway through also skips that
        // item's remaining sub-items.
        try
          {//for format and quality sub items
          foreach (ToolStripItem tsmi in ((ToolStripMenuItem)tsi).DropDownItems)
            {
            transl = translate(tsmi.Name, langDictionarys[langPoz].listViewsTranslation);
            if (transl != "") ((ToolStripMenuItem)tsi).DropDownItems[tsmi.Name].Text = transl;
            }                    
          }
        catch
          {
          }
        }
      }


    /// <summary>
    /// Walks a control collection and sets each control's text from the table for its type, using
    /// the key name@windowName. Types are matched by exact runtime type name or exact type, so a
    /// control of a derived class with another name is neither translated nor searched for
    /// children. Containers recurse with the same windowName, so nested controls keep the form's
    /// key suffix.
    /// </summary>
    public void translateControls(string windowName, Control.ControlCollection controls)
      {
      string value;
      foreach (Control component in controls)
        {
        //translate the context menue from the control
        if (component.ContextMenuStrip != null)
          translateContextMenuItems(component.ContextMenuStrip);

        //translate this control
        if (component.GetType().Name == "Button")
          {
          value = translate(component.Name + "@" + windowName, langDictionarys[langPoz].buttonsTranslation);
          // An empty result leaves the designer text in place, so a key without a translation does
          // no harm.
          if (value != "") component.Text = value;
          }
        else if (component.GetType().Name == "Label")
          {
          value = translate(component.Name + "@" + windowName, langDictionarys[langPoz].labelsTranslation);
          if (value != "") component.Text = value;
          }
        else if (component.GetType().Name == "CheckBox")
          {
          value = translate(component.Name + "@" + windowName, langDictionarys[langPoz].checkBoxesTranslation);          
          if (value != "") component.Text = value;
          }
        else if (component.GetType().Name == "RadioButton")
          {
          value = translate(component.Name + "@" + windowName, langDictionarys[langPoz].radioButtonsTranslation);          
          if (value != "") component.Text = value;
          }
        else if (component.GetType().Name == "GroupBox")
          {
          value = translate(component.Name + "@" + windowName, langDictionarys[langPoz].groupBoxesTranslation);          
          if (value != "") component.Text = value;
          // A group box has a caption and children, so it is translated and then searched for
          // nested controls.
          translateControls(windowName, component.Controls);
          }
        else if (component.GetType().Name == "TabPage")
          {
          value = translate(component.Name + "@" + windowName, langDictionarys[langPoz].tabPagesTranslation);
          if (value != "") component.Text = value;
          translateControls(windowName, component.Controls);
          }
        else if (component.GetType().Name == "TabControl"  ||  component.GetType().Name == "SplitContainer" || component.GetType().Name == "SplitterPanel" || component.GetType() == typeof(Panel) || component.GetType() == typeof(ToolStripContainer) || component.GetType() == typeof(ToolStripPanel))
          {
          //no text but has components inside
          translateControls(windowName, component.Controls);
          }
        else if (component.GetType().Name == "GlacialListView")
          {
          // Column texts use only the column name as key, not the window.
          foreach (GLVColumn col in ((GlacialListView)component).Columns)
            {
            value = translate(col.Name, langDictionarys[langPoz].listViewsTranslation);
            // Columns are reached by name, so the first column with that name is the one updated.
            if (value != "") ((GlacialListView)component).Columns[col.Name].Text = value;
            }
          }
        else if (component.GetType() == typeof(ToolStrip))
          {
          // ToolStrip items are not in Controls, so they are handled here; only items whose exact
          // type is ToolStripButton or ToolStripLabel are translated.
          foreach (ToolStripItem ctrl in ((ToolStrip)component).Items)
            {
            if (ctrl.GetType() == typeof(ToolStripButton))  //for ToolStripButtons(tags)           
              {
              // One key can give a button both a tooltip and a text, each from its own section.
              value = translate(ctrl.Name+"@"+windowName, langDictionarys[langPoz].buttonsToolTipsTranslation);
              if (value != "") ((ToolStripButton)ctrl).ToolTipText = value;
              value = translate(ctrl.Name+"@"+windowName, langDictionarys[langPoz].buttonsTranslation);
              if (value != "") ((ToolStripButton)ctrl).Text = value;
              }
            if (ctrl.GetType() == typeof(ToolStripLabel)) //for ToolStripLabels(Quality, Format..)           
              {
              value = translate(ctrl.Name+"@"+windowName, langDictionarys[langPoz].labelsTranslation);
              if (value != "") ((ToolStripLabel)ctrl).Text = value;
              }
            }
          }
        }
      }

    /// <summary>
    /// Rebuilds a menu's sub-items from the current language's format texts in file order and
    /// attaches the same Click handler to each; the items carry only their text, which
    /// getFormatIdFromDictionary can map back to an id.
    /// </summary>
    public void addFormatToContextMenueItem(ToolStripMenuItem tsmi, EventHandler onClick)
      {
      // Clearing first stops repeated calls, such as after a language change, from duplicating
      // items.
      tsmi.DropDownItems.Clear();
      foreach (TranslatorFull.dictionary.word w in langDictionarys[langPoz].formatTranslation)
        {
        tsmi.DropDownItems.Add(w.text);
        // Add(string) appends, so the last index is the item just created.
        tsmi.DropDownItems[tsmi.DropDownItems.Count - 1].Click += onClick;
        }
      }
    /// <summary>
    /// Same as the format version, built from the quality table.
    /// </summary>
    public void addQualityToContextMenueItem(ToolStripMenuItem tsmi, EventHandler onClick)
      {
      tsmi.DropDownItems.Clear();
      foreach (TranslatorFull.dictionary.word w in langDictionarys[langPoz].qualityTranslation)
        {
        tsmi.DropDownItems.Add(w.text);
        tsmi.DropDownItems[tsmi.DropDownItems.Count - 1].Click += onClick;
        }
      }
    /// <summary>
    /// Reverse lookup in a given list: returns the id whose text equals value ignoring case, or ""
    /// for an empty value or no match.
    /// </summary>
    string getValueIdFromOldLangValue(string value, List<TranslatorFull.dictionary.word> wordsList)
      {
      if (value != "")
        {
        foreach (TranslatorFull.dictionary.word w in wordsList)
          {
          if (w.text.ToLower() == value.ToLower()) return w.id;
          }
        }
      return "";
      }
    /// <summary>
    /// Reverse lookup against the current language; the text of a combo box filled by
    /// addFormatItemsToComboBox maps back to its id here.
    /// </summary>
    public string getFormatIdFromDictionary(string value)
      {
      if (value != "")
        {
        foreach (TranslatorFull.dictionary.word w in langDictionarys[langPoz].formatTranslation)
          {
          if (w.text.ToLower() == value.ToLower()) return w.id;
          }
        }
      return "";
      }
    public string getQualityIdFromDictionary(string value)
      {
      if (value != "")
        {
        foreach (TranslatorFull.dictionary.word w in langDictionarys[langPoz].qualityTranslation)
          {
          if (w.text.ToLower() == value.ToLower()) return w.id;
          }
        }
      return "";
      }
    public string getMessageIdFromDictionary(string value)
      {
      if (value != "")
        {
        foreach (TranslatorFull.dictionary.word w in langDictionarys[langPoz].messagesTranslation)
          {
          if (w.text.ToLower() == value.ToLower()) return w.id;
          }
        }
      return "";
      }
    public string getListViewElementIdFromDictionary(string value)
      {
      if (value != "")
        {
        foreach (TranslatorFull.dictionary.word w in langDictionarys[langPoz].listViewsTranslation)
          {
          if (w.text.ToLower() == value.ToLower()) return w.id;
          }
        }
      return "";
      }
    /// <summary>
    /// Used only by getFileNamingSampleForComponent.
    /// </summary>
    string getFileComponentIdFromDictionary(string value)
      {
      if (value != "")
        {
        foreach (TranslatorFull.dictionary.word w in langDictionarys[langPoz].fileNamingTranslation)
          {
          if (w.text.ToLower() == value.ToLower()) return w.id;
          }
        }
      return "";
      }

    /// <summary>
    /// Converts a format text shown in the previous language into the current one through its id;
    /// for example, the old text for F1 becomes translateFormat("F1"). Returns "" when the old
    /// table does not contain the text.
    /// </summary>
    public string translateFormatFromOldLangToNewLang(string value)
      {
      // Searches the table at oldLangPoz, so this is meaningful only after changeLanguage has
      // recorded the previous index.
      string id = getValueIdFromOldLangValue(value, langDictionarys[oldLangPoz].formatTranslation);
      if (id.Length == 0)
        return "";
      else
        return translateFormat(id);
      }

    public string translateQualityFromOldLangToNewLang(string value)
      {
      string id = getValueIdFromOldLangValue(value, langDictionarys[oldLangPoz].qualityTranslation);
      if (id.Length == 0)
        return "";
      else
        return translateQuality(id);
      }

    public string translateMessageFromOldLangToNewLang(string value)
      {
      string id = getValueIdFromOldLangValue(value, langDictionarys[oldLangPoz].messagesTranslation);
      if (id.Length == 0)
        return "";
      else
        return translateMessage(id);
      }

    /// <summary>
    /// Replaces the items with the current language's format texts in file order; no ids are
    /// stored, so the selection has to be mapped back by text.
    /// </summary>
    public void addFormatItemsToComboBox(ComboBox cb)
      {
      cb.Items.Clear();
      foreach (TranslatorFull.dictionary.word w in langDictionarys[langPoz].formatTranslation)
        {
        cb.Items.Add(w.text);
        }
      }

    public void addQualityItemsToComboBox(ComboBox cb)
      {
      cb.Items.Clear();
      foreach (TranslatorFull.dictionary.word w in langDictionarys[langPoz].qualityTranslation)
        {
        cb.Items.Add(w.text);
        }
      }

    public void addFileNamingItemsToComboBox(ComboBox cb)
      {
      cb.Items.Clear();
      foreach (TranslatorFull.dictionary.word w in langDictionarys[langPoz].fileNamingTranslation)
        {
        cb.Items.Add(w.text);
        }
      }

    /// <summary>
    /// Writes one empty key per context menu item and sub-item into a section named
    /// controlName@windowName. createDictionary loads such a section into the table that
    /// translateContextMenuItems reads only when the section name contains "listView".
    /// </summary>
    void addContextMenuItemsToTranslateFile(string langFile, string windowName, Control control)
      {
        foreach (ToolStripItem tsi in control.ContextMenuStrip.Items)
          {
          Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", control.Name + "@" + windowName, tsi.Name, "");
          // Same cast-and-skip pattern as translateContextMenuItems, for items without drop-downs.
          try
            {//for format and quality sub items
            foreach (ToolStripItem tsmi in ((ToolStripMenuItem)tsi).DropDownItems)                
              Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", control.Name + "@" + windowName, tsmi.Name, "");             
            }
          catch
            {
            }
          }
      }
    /// <summary>
    /// Writes a translation template: for each control type it handles, it writes an empty key
    /// name@windowName into the section that translateControls reads for that type, and it recurses
    /// into containers the same way. The file is Languages\&lt;langFile&gt;.ini, and the
    /// constructor loads only lang-*.ini, so langFile must begin with lang- for the result to be
    /// used.
    /// </summary>
    public void addControlsToTranslateFile(string langFile, string windowName, Control.ControlCollection windowControls)
      {
      foreach (Control component in windowControls)
        {
        //write the context menue items from the controls
        if (component.ContextMenuStrip != null) 
          addContextMenuItemsToTranslateFile(langFile,windowName,component);
        //write controls in ini
        if (component.GetType().Name == "Button")
          {
          Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Buttons", component.Name + "@" + windowName, "");
          // Buttons get a key in both sections, matching the text and tooltip lookups done for
          // tool strip buttons.
          Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Buttons Tool Tips", component.Name + "@" + windowName, "");
          }
        else if (component.GetType().Name == "Label")
          {
          Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Labels", component.Name + "@" + windowName, "");
          }
        else if (component.GetType().Name == "CheckBox")
          {
          Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "CheckBoxes", component.Name + "@" + windowName, "");
          }
        else if (component.GetType().Name == "GroupBox")
          {
          Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "GroupBoxes", component.Name + "@" + windowName, "");
          addControlsToTranslateFile(langFile,windowName,component.Controls);
          }
        else if (component.GetType().Name == "TabPage")
          {
          Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "TabPages", component.Name + "@" + windowName, "");
          addControlsToTranslateFile(langFile,windowName,component.Controls);
          }
        else if (component.GetType().Name == "TabControl" || component.GetType().Name == "SplitContainer" || component.GetType().Name == "SplitterPanel"  || component.GetType() == typeof(Panel))
          {
          //no text but has components inside
          addControlsToTranslateFile(langFile, windowName, component.Controls);
          }
        else if (component.GetType().Name == "ListView")
          {
          // Each list view gets its own section, named after the control and window, with one key
          // per column name.
          foreach (ColumnHeader col in ((ListView)component).Columns)
            Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", component.Name + "@" + windowName, col.Name, "");
          }
        else if (component.GetType().Name == "GlacialListView")
          {
          foreach (GLVColumn col in ((GlacialListView)component).Columns)
            Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", component.Name + "@" + windowName, col.Name, "");
          }
        }
      }

    /// <summary>
    /// Writes the message ids with empty values; these are the keys that translateMessage and
    /// translateMessageForLogFile look up.
    /// </summary>
    public void addMessagesToTranslateFile(string langFile)
      {
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "add link to list", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "add link to queue", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "add links to list", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "add links to queue", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "add to finish", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "add to stop", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "change directory downloading video error part1", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "change downloading video error part2", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "change finished video error part1", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "change finished video error part2", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "change format downloading video error part1", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "change quality downloading video error part1", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "close", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "company", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "converting", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "converting error", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "converting finish", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "converting link", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "done", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "download stop", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "downloading", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "downloading error", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "downloading finish", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "downloading link", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "downloading/converting link error", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "downloading link finish", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "error", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "file exists caption", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "file exists text", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "file not found", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "firefox not running", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "get associated links for YouTube link caption", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "get associated links for YouTube link text", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "get firefox links for", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "get firefox links finished", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "get firefox links stoped", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "get iexplorer links for", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "get iexplorer links finished", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "get iexplorer links stoped", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "get video info", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "get video info error", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "get video info finish", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "incorrect download folder", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "incorrect YouTube link", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "iexplorer not running", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "no links in web page", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "no progress", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "no video", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "open directory caption", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "open directory text", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "overwrite caption", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "overwrite text", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "textBoxMessages beginning", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "select format", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "select quality", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "select YouTube link", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Messages", "start", "");
      }

    /// <summary>
    /// Component ids and their sample keys are written as pairs; each sample key is the id plus "
    /// sample", the form getFileNamingSampleForComponent builds.
    /// </summary>
    public void addFileNamingComponentsToTranslateFile(string langFile)
      {
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "File Naming", "user name", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "File Naming", "title", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "File Naming", "timestamp", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "File Naming", "video ID", "");

      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "File Naming Sample", "user name sample", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "File Naming Sample", "title sample", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "File Naming Sample", "timestamp sample", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "File Naming Sample", "video ID sample", "");
      }

    /// <summary>
    /// Q1 to Q4 and F1 to F4 are the ids that the reverse lookups return and that the old-to-new
    /// conversions pass back into translateQuality and translateFormat.
    /// </summary>
    public void addQualityAndFormatToTranslateFile(string langFile)
      {
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Quality", "Q1", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Quality", "Q2", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Quality", "Q3", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Quality", "Q4", "");

      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Format", "F1", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Format", "F2", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Format", "F3", "");
      Settings.WriteString(Application.StartupPath + @"\Languages\" + langFile + ".ini", "Format", "F4", "");
      }
    }
   }
