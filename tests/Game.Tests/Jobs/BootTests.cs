// Boot to the front end on a new profile (the saved profile's next start is SaveTests').
using Xunit;

public class BootTests
{
    [Fact]
    public void NewProfileBootsToTheTopBarAndTheFrontEnd()
    {
        using (GameRun game = new GameRun())
        {
            string first = game.Play("frames 200;screen");
            Assert.Contains("AnchorTopLeft/Level text \"1\"", first);
            Assert.Contains("AnchorTopRight/ValueHC text \"20\"", first);
            Assert.Contains("AnchorTopRight/ValueSC text \"500\"", first);
            Assert.Contains("BottomAnchorObjects/Next/NextButton [button]", first);
            Assert.Contains("Welcome_Tutorial", first);
        }
    }
}
