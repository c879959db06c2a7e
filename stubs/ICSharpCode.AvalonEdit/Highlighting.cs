// Stand-in for AvalonEdit's highlighting registry and its .xshd loader: definitions are kept by
// name, and the loader reads no colors from them.
using System;
using System.Collections.Generic;
using System.Xml;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
    }

    public class HighlightingManager
    {
        private readonly Dictionary<string, Lazy<IHighlightingDefinition>> _definitions = new Dictionary<string, Lazy<IHighlightingDefinition>>();

        static HighlightingManager()
        {
            Instance = new HighlightingManager();
        }

        public static HighlightingManager Instance { get; private set; }

        /// <summary>
        /// The definition is loaded when it is first asked for.
        /// </summary>
        public void RegisterHighlighting(string name, string[] extensions, Func<IHighlightingDefinition> lazyLoadedHighlighting)
        {
            lock (_definitions)
                _definitions[name] = new Lazy<IHighlightingDefinition>(lazyLoadedHighlighting);
        }

        public IHighlightingDefinition GetDefinition(string name)
        {
            Lazy<IHighlightingDefinition> definition;
            lock (_definitions)
                return _definitions.TryGetValue(name, out definition) ? definition.Value : null;
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        public static IHighlightingDefinition Load(XmlReader reader, HighlightingManager manager)
        {
            reader.MoveToContent();
            return new HighlightingDefinition();
        }

        private class HighlightingDefinition : IHighlightingDefinition
        {
        }
    }
}
