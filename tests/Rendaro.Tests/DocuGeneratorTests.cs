/*
 * Runs the DocuGenerator program as a separate process over this test assembly and checks the HTML
 * pages it writes into a fresh folder. The sample types below carry Doc attributes in the cases
 * the generator must handle: two categories, a type with no category, a generic type, and a
 * constructor, property and method with summaries and an example. Run builds the command line,
 * starts the program with its input and output redirected, closes its input, and returns all that
 * it printed. The assertions then read the written pages back from disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using Utils.Documentation;
using Xunit;

namespace Rendaro.Tests.Docs
{
    /// <summary>
    /// Tone supplies a type summary, a constructor, a property and a method with an example, and
    /// the first test expects every one of these texts on Tone.html.
    /// </summary>
    [Doc(Category = "Sound", Summary = "Makes a tone.")]
    public class Tone
    {
        [Doc(Summary = "Starts silent.")]
        public Tone(double frequency) { }

        [Doc(Summary = "The loudness.")]
        public double Volume { get; set; }

        [Doc(Summary = "Plays it.", Example = "tone.Play(Pitch.C)")]
        public Pitch Play(Pitch pitch) { return pitch; }
    }

    [Doc(Category = "Sound", Summary = "A note.")]
    public class Pitch { }

    [Doc(Category = "Time", Summary = "A point in a song.")]
    public class Moment { }

    /// <summary>
    /// Plain has no Category; the test expects only its summary on Plain.html.
    /// </summary>
    [Doc(Summary = "Without a category.")]
    public class Plain { }

    /// <summary>
    /// Box&lt;T&gt; is the generic case: its page is expected as Box(T).html, and its
    /// List&lt;int&gt; property is expected to be shown with the argument's type name.
    /// </summary>
    [Doc(Category = "Time", Summary = "Holds one.")]
    public class Box<T>
    {
        [Doc(Summary = "How often.")]
        public System.Collections.Generic.List<int> Counts { get; set; }
    }

    public class DocuGeneratorTests
    {
        /// <summary>
        /// Each argument is wrapped in double quotes and the arguments are joined with spaces.
        /// Under Mono the executable becomes the first quoted argument of "mono", so ("a", "b")
        /// gives: "…DocuGenerator.exe" "a" "b".
        /// </summary>
        static string Run(params string[] args)
        {
            var program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DocuGenerator.exe");
            // Type.GetType("Mono.Runtime") resolves only when the tests run on the Mono runtime.
            var onMono = Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(onMono ? "mono" : program, (onMono ? "\"" + program + "\" " : "") + string.Join(" ", Array.ConvertAll(args, it => "\"" + it + "\"")))
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(start))
            {
                // Closing standard input first means a program that reads the console gets end of
                // input at once instead of waiting for a key.
                process.StandardInput.Close();
                // Reading the output to its end before WaitForExit keeps a child that prints much
                // from blocking on a full pipe while this process waits for it to exit.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void Writes_an_index_and_a_page_per_type_with_members_examples_and_links()
        {
            // A new GUID-named folder under the temporary path, so no page from an earlier run can
            // satisfy the assertions.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

            // The arguments are the assembly holding the sample types above, and then the output
            // folder.
            Run(typeof(Tone).Assembly.Location, folder);

            Assert.True(File.Exists(Path.Combine(folder, "layout.css")));
            // index.html is expected to have the same text as Tone's page.
            Assert.Equal(File.ReadAllText(Path.Combine(folder, "Tone.html")), File.ReadAllText(Path.Combine(folder, "index.html")));
            var tone = File.ReadAllText(Path.Combine(folder, "Tone.html"));
            // Tone's page is also expected to carry navigation: a heading for each category and
            // for the namespace, links to the other pages, and Play's signature with its return
            // type linked to Pitch.html ahead of the method name.
            foreach (var text in new[] { "Makes a tone.", "Starts silent.", "The loudness.", "Volume", "Plays it.", "tone.Play(Pitch.C)", "<h3>Sound</h3>", "<h3>Time</h3>", "<h3>Rendaro.Tests.Docs</h3>", "<a href=\"Pitch.html\">Pitch</a> <span class=\"name\">Play</span>", "<a href=\"Moment.html\">Moment</a>" })
                Assert.Contains(text, tone);
            Assert.Contains("A point in a song.", File.ReadAllText(Path.Combine(folder, "Moment.html")));
            Assert.Contains("Without a category.", File.ReadAllText(Path.Combine(folder, "Plain.html")));
            Assert.Contains("A note.", File.ReadAllText(Path.Combine(folder, "Pitch.html")));
            // Generic types: a page name Windows accepts, and their arguments by name.
            Assert.Contains("<a href=\"Box(T).html\">Box&lt;T&gt;</a>", tone);
            Assert.Contains("System.Collections.Generic.List&lt;Int32&gt;</td>", File.ReadAllText(Path.Combine(folder, "Box(T).html")));
        }

        [Fact]
        public void Prints_its_usage_without_two_arguments()
        {
            // With one argument the program is expected to print its usage, which Run returns as
            // standard output.
            Assert.Contains("Please specify the assembly and the output directory.", Run("only-one"));
        }
    }
}
