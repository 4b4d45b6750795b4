// Choosing missions on the world map of a new profile: a generic battle whose required hero is still locked is
// refused, the contract fight is chosen and its battle prepared with the team picked on the hero selection screen,
// where a locked hero's place refuses the team's hero.
using Xunit;

public class MissionTests
{
    [Fact]
    public void LockedRequiredHeroIsRefusedAndTheContractFightIsPrepared()
    {
        using (GameRun game = new GameRun())
        {
            string output = game.Play("frames 200;click NextButton;click hero_tydeus;frames 10;screen;" +
                "click PopUpUnlockHero(Clone)/Yes;click ContractFightButton;frames 10;click HeroSelection;frames 30;" +
                "drop selected_hero_button HeroRoster/RosterPoint1;frames 10;screen;" +
                "click Fight;frames 150;click SkipButton;frames 100;screen");
            string refused = Screens.At(output, 1);
            Assert.Contains("PopUpUnlockHero(Clone)/UserText text \"Unlock this hero first.\"", refused);
            Assert.Contains("BottomAnchorObjects/HeroSelection [button off]", refused);
            Assert.Contains("WorldMapPanel(Clone)/LabourDescription text \"THE LION'S LAIR\"", refused);
            Assert.DoesNotContain("UnknownHeroIcon", refused);
            string team = Screens.At(output, 2);
            Assert.Contains("Team/TeamPoint0/selected_hero_button/NameLabel text \"Hercules\"", team);
            Assert.Contains("locked_button/NameLabel text \"Tydeus\"", team);
            Assert.Contains("HeroRoster/RosterPoint1/locked_button/NameLabel", team);
            Assert.Contains("Creating Fight scene for Labour1_Contract", output);
            string prepared = Screens.At(output, 3);
            Assert.Contains("CombatPrepareUI(Clone)/TopCenter/Title text \"Sword for Hire\"", prepared);
            Assert.Contains("CombatPrepareUI(Clone)/BottomLeft/Reward/SC/Amount text \"80\"", prepared);
        }
    }
}
