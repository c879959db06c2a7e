/*
 * Wraps an AvalonEdit text editor in a user control that exposes its content as a bindable Text
 * dependency property and lets the caller choose C# or XAML syntax highlighting. The static
 * constructor registers the highlighting definitions once per process, and each is loaded lazily
 * from an embedded .xshd resource. Text flows into the editor only on its first non-null
 * assignment. After that the editor is the source, and each edit is copied back into Text through
 * the TextChanged handler.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System.Xml;

namespace Rendaro.Frontend.Controls
{
    /// <summary>
    /// Interaction logic for AvalonEditor.xaml
    /// </summary>
    public partial class AvalonEditor : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(AvalonEditor),
                                                                                             new UIPropertyMetadata(null, (s, e) =>
                                                                                             {
                                                                                                 var editor = (AvalonEditor)s;
                                                                                                 // Only the first change away from null seeds the
                                                                                                 // editor and hooks TextChanged. Later outside
                                                                                                 // assignments are ignored here, which also stops the
                                                                                                 // write-back from textEditor_TextChanged from
                                                                                                 // looping.
                                                                                                 if (e.OldValue != null) return;
                                                                                                 editor.textEditor.Text = e.NewValue.ToString();
                                                                                                 editor.textEditor.TextChanged += editor.textEditor_TextChanged;
                                                                                             }));
        static AvalonEditor()
        {
            RegisterHighlightDefinition("XmlDoc2");
            RegisterHighlightDefinition("CSLight");
            RegisterHighlightDefinition("Xaml");
        }
        static void RegisterHighlightDefinition(string docName)
        {
            // The loader delegate runs only when a definition is first requested. It reads the
            // resource named after this class's namespace plus the name, for example
            // Rendaro.Frontend.Controls.CSLight.xshd. The empty extension array means no
            // definition is chosen by file extension.
            HighlightingManager.Instance.RegisterHighlighting(
                docName,
                new string[0],
                delegate
                {
                    using (Stream s = typeof(AvalonEditor).Assembly.GetManifestResourceStream(typeof(AvalonEditor).Namespace + "." + docName + ".xshd"))
                    {
                        var xmlReader = XmlReader.Create(s);
                        return HighlightingLoader.Load(xmlReader, HighlightingManager.Instance);
                    }
                });
        }


        public AvalonEditor()
        {
            InitializeComponent();

            // Adds 10 units of space to the right of the line numbers and to the left of the text.
            textEditor.TextArea.LeftMargins.OfType<ICSharpCode.AvalonEdit.Editing.LineNumberMargin>()
                .ForEach(it => it.Margin = new Thickness(0, 0, 10, 0));
            textEditor.TextArea.TextView.Margin = new Thickness(10, 0, 0, 0);
        }

        public EditorLanguage EditorLanguage
        {
            set
            {
                // Any value other than CSharp gets the Xaml definition.
                var highlightingDefinition = value == EditorLanguage.CSharp
                                                 ? HighlightingManager.Instance.GetDefinition("CSLight")
                                                 : HighlightingManager.Instance.GetDefinition("Xaml");

                if (highlightingDefinition == null) throw new Exception("Could not find highlighter definition for: " + value) ;

                textEditor.SyntaxHighlighting = highlightingDefinition;
            }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public void SetFocusOnCarret()
        { textEditor.Focus(); }

        void textEditor_TextChanged(object sender, EventArgs e)
        {
            Text = textEditor.Text;
        }
    }
}
