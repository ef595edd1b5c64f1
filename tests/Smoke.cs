using Xunit;
public class Smoke { [Fact] public void Title() { var h = new Host(""); Assert.Contains("Title", h.Start("Title")); } }
