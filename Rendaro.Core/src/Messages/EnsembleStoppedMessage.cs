namespace Rendaro.Messages {
    /// <summary>
    /// Sent when the running ensemble has stopped.
    /// </summary>
    public class EnsembleStoppedMessage { }

    /// <summary>
    /// Sent when a patch or folder of the library was created or deleted.
    /// </summary>
    public class LibraryChangedMessage { }
}
