// Stand-in for the GlacialComponents GlacialListView control (a third-party list view that no
// registry serves): only what TranslatorFull uses, a control with named, titled columns.
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace GlacialComponents.Controls.GlacialListView
{
    public class GlacialListView : Control
    {
        public GLVColumnCollection Columns { get; } = new GLVColumnCollection();
    }

    public class GLVColumn
    {
        public string Name { get; set; }
        public string Text { get; set; }
    }

    public class GLVColumnCollection : Collection<GLVColumn>
    {
        public GLVColumn this[string name]
        {
            get
            {
                foreach (GLVColumn column in this)
                    if (column.Name == name) return column;
                return null;
            }
        }
    }
}
