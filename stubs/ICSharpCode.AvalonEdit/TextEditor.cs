// Stand-in for the AvalonEdit code editor, which no package registry serves: a WPF text box
// with the members Rendaro calls. It edits text; it does not color it.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : TextBox
    {
        public TextEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            FontFamily = new FontFamily("Consolas");
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            TextArea = new TextArea();
        }

        public TextArea TextArea { get; private set; }

        public IHighlightingDefinition SyntaxHighlighting { get; set; }
    }
}

namespace ICSharpCode.AvalonEdit.Editing
{
    public class TextArea
    {
        public TextArea()
        {
            LeftMargins = new ObservableCollection<UIElement>();
            TextView = new Rendering.TextView();
        }

        public ObservableCollection<UIElement> LeftMargins { get; private set; }

        public Rendering.TextView TextView { get; private set; }
    }

    /// <summary>
    /// An empty element in this stub, unlike AvalonEdit's margin, which draws line numbers.
    /// </summary>
    public class LineNumberMargin : FrameworkElement
    {
    }
}

namespace ICSharpCode.AvalonEdit.Rendering
{
    /// <summary>
    /// Draws nothing here; AvalonEdit's TextView renders the text.
    /// </summary>
    public class TextView : FrameworkElement
    {
    }
}
