// The bank's free-gold offer as the ad stand-ins answer it: no video to show, so the "no videos" popup and no currency.
using Xunit;

namespace Jobs
{
    public class BonusTests
    {
        [Fact]
        public void FreeGoldVideoOfferWithNoVideoShowsThePopupAndGivesNothing()
        {
            using (GameRun game = new GameRun())
            {
                string output = game.Play("frames 200;click NextButton;frames 30;click ButtonBuyCurrency;frames 60;"
                    + "click Bottom/WithGoldButtons/FreeGold;frames 30;click Center/FreeGold;frames 30;screen");
                Assert.Contains("PopUpSingleButton(Clone)/UserText text \"No videos are available right now.\"", output);
                Assert.Contains("AnchorTopRight/ValueHC text \"20\"", output);
            }
        }
    }
}
