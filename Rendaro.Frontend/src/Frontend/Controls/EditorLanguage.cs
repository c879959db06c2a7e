namespace Rendaro.Frontend.Controls
{
    public enum EditorLanguage
    {
        CSharp,
        Xaml
    }
}
