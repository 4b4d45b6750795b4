// Job 5: the store: an armour upgrade saved, an unpaid bank purchase, a weapon bought and equipped, too little
// currency for armour, and the second hero's own page (his defender) once he has joined.
using Xunit;

public class StoreTests
{
    const string OpenArmorUpgrade = "frames 200;click NextButton;frames 30;click UpgradeHero;frames 60;click ItemStatus;frames 10";

    [Fact]
    public void UpgradeSpendsSoftCurrencyAndIsSavedWhileAnUnpaidBankPurchaseGivesNothing()
    {
        using (GameRun game = new GameRun())
        {
            string first = game.Play(OpenArmorUpgrade + ";click SCBuyButton;frames 30;click ButtonBuyCurrency;frames 60;"
                + "click ItemPrefab(Clone);frames 5;click Yes;frames 30;screen");
            Assert.Contains("AnchorTopRight/ValueSC text \"400\"", first);
            Assert.Contains("AnchorTopRight/ValueHC text \"20\"", first);
            Assert.Contains("PopUpSingleButton(Clone)/UserText text \"The purchase was cancelled.\"", first);

            string second = game.Play(OpenArmorUpgrade + ";screen");
            Assert.Contains("AnchorTopRight/ValueSC text \"400\"", second);
            Assert.Contains("Right/Upgrade/Name text \"Upgrade 3/5\"", second);
        }
    }

    [Fact]
    public void BuyingAWeaponSpendsItsPriceAndEquipsItThenTooLittleCurrencyBuysNoArmor()
    {
        using (GameRun game = new GameRun())
        {
            string output = game.Play("frames 200;click NextButton;frames 30;click UpgradeHero;frames 60;click Weapon;frames 20;"
                + "click ItemButton(Clone)/Button#2;frames 30;click SCBuyButton;frames 30;click Yes;frames 60;screen;"
                + "click Armor;frames 20;click ItemButton(Clone)/Button#2;frames 30;click SCBuyButton;frames 30;screen");
            string bought = Screens.At(output, 1);
            Assert.Contains("AnchorTopRight/ValueSC text \"250\"", bought);
            Assert.Contains("Top/Banner text \"Equipped\"", bought);
            Assert.Contains("ECO.SC_SINK.Weapon Weapon value:250", output);
            string refused = Screens.At(output, 2);
            Assert.Contains("PopUpTwoButton(Clone)/UserText text \"You don't have enough currency. Visit the bank?\"", refused);
            Assert.Contains("AnchorTopRight/ValueSC text \"250\"", refused);
            Assert.DoesNotContain("Exception", output.Substring(output.IndexOf("> click Weapon")));
        }
    }

    [Fact]
    public void TydeusOnceUnlockedBuysADefenderOnHisBlockPage()
    {
        using (FightTests.LiveRun game = new FightTests.LiveRun())
        {
            game.Send(FightTests.ToFight);
            game.Win();
            string store = game.Send("wait 8;click PreResultChallengeScreen(Clone)/Bottom/Next;frames 30;" + FightTests.ToMapWithTydeus +
                "click UpgradeHero;frames 60;click HeroButton;frames 60;" +
                "click hero_tydeus;frames 60;click Block;frames 30;" +
                "click ItemButton(Clone)/Button#2;frames 20;click SCBuyButton;frames 30;click Yes;frames 60;screen");
            Assert.Contains("PlayerItemStore(Clone)/Top/Name text \"Tydeus\"", store);
            Assert.Contains("ECO.SC_SINK.Defender Defender value:250", store);
            Assert.Contains("AnchorTopRight/ValueSC text \"350\"", store);
            Assert.Contains("Top/Banner text \"Equipped\"", store);
            Assert.DoesNotContain("Exception", store);
        }
    }
}
