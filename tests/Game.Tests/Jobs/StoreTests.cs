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
    public void BuyingAnItemSpendsItsPriceAndEquipsIt()
    {
        using (GameRun game = new GameRun())
        {
            string output = game.Play("frames 200;click NextButton;frames 30;click UpgradeHero;frames 60;"
                + "click ItemButton(Clone)/Button#2;frames 30;click SCBuyButton;frames 30;click Yes;frames 60;screen");
            Assert.Contains("AnchorTopRight/ValueSC text \"200\"", output);
            Assert.Contains("Top/Banner text \"Equipped\"", output);
            Assert.Contains("Right/ItemTitle text \"armor_hercules_bronze\"", output);
        }
    }
}
