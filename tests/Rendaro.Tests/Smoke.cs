using Xunit;
public class Smoke { [Fact] public void Home() { Assert.Equal("/tmp/rendaro-tests-home", System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)); Assert.Equal('\\', System.IO.Path.AltDirectorySeparatorChar); } }
