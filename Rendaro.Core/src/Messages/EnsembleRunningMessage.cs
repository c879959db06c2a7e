/*
 * Declares an empty class with no data, so only its type carries meaning.
 */
namespace Rendaro.Messages {
    public class EnsembleRunningMessage { }
}
