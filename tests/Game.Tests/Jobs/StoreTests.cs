// The store: an armour upgrade saved, an unpaid bank purchase, a weapon bought and equipped, too little
// currency for armour, the second hero's own page (his defender) once he has joined, and his spear, whose model is
// downloaded first (no server: the no-internet state).
using System.IO;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// Has no trailing semicolon, so every caller appends steps starting with ";".
    /// </summary>
    const string OpenArmorUpgrade = "frames 200;click NextButton;frames 30;click UpgradeHero;frames 60;click ItemStatus;frames 10";

    [Fact]
    public void UpgradeSpendsSoftCurrencyAndIsSavedWhileAnUnpaidBankPurchaseGivesNothing()
    {
        using (GameRun game = new GameRun())
        {
            // The upgrade takes soft currency from 500 to 400, so it costs 100. The bank item is
            // confirmed with Yes but ends in "The purchase was cancelled.", and hard currency
            // stays at 20.
            string first = game.Play(OpenArmorUpgrade + ";click SCBuyButton;frames 30;click ButtonBuyCurrency;frames 60;"
                + "click ItemPrefab(Clone);frames 5;click Yes;frames 30;screen");
            Assert.Contains("AnchorTopRight/ValueSC text \"400\"", first);
            Assert.Contains("AnchorTopRight/ValueHC text \"20\"", first);
            Assert.Contains("PopUpSingleButton(Clone)/UserText text \"The purchase was cancelled.\"", first);

            // A second Play on the same GameRun is a fresh start. Soft currency of 400 and
            // "Upgrade 3/5" show the upgrade was saved.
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
            // The second weapon costs 250 (SC_SINK value:250), so 500 becomes 250. With 250 left,
            // the second armour's SCBuyButton brings up the bank question instead, and soft
            // currency stays at 250.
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
            // The log is searched for exceptions only from the Weapon click on, so the start-up
            // lines are left out.
            Assert.DoesNotContain("Exception", output.Substring(output.IndexOf("> click Weapon")));
        }
    }

    [Fact]
    public void TydeusOnceUnlockedBuysADefenderOnHisBlockPage()
    {
        // Each Send continues the same running game, so the story win and the store visit share
        // one profile.
        using (FightTests.LiveRun game = new FightTests.LiveRun())
        {
            game.Send(FightTests.ToFight);
            game.Win();
            // The store is opened on Tydeus's Block page after the first battle is won and he has
            // joined. 600 soft currency minus the Defender's 250 leaves the 350 checked below.
            string store = game.Send("wait 8;click PreResultChallengeScreen(Clone)/Bottom/Next;frames 30;" + FightTests.ToMapWithTydeus +
                "click UpgradeHero;frames 60;click HeroButton;frames 60;" +
                "click hero_tydeus;frames 60;click Block;frames 30;" +
                "click ItemButton(Clone)/Button#2;frames 20;click SCBuyButton;frames 30;click Yes;frames 60;screen");
            Assert.Contains("PlayerItemStore(Clone)/Top/Name text \"Tydeus\"", store);
            Assert.Contains("PlayerItemStore(Clone)/TopLeft/Block/Label text \"Defender\"", store);
            // glowBG under Block is checked as the mark of the Block page being the selected one.
            Assert.Contains("PlayerItemStore(Clone)/TopLeft/Block/glowBG", store);
            Assert.Contains("ECO.SC_SINK.Defender Defender value:250", store);
            Assert.Contains("AnchorTopRight/ValueSC text \"350\"", store);
            Assert.Contains("Top/Banner text \"Equipped\"", store);
            Assert.DoesNotContain("Exception", store);
        }
    }

    [Fact]
    public void TydeusSpearIsDownloadedThenBoughtAndEquippedAndWithoutTheServerTheStoreSaysNoInternet()
    {
        // ToSpear ends with its own screen. In the output sliced from "> click Weapon", that is
        // screen 1, and the screen after "frames 30" is screen 2.
        const string ToSpear = "click UpgradeHero;frames 60;click HeroButton;frames 60;click hero_tydeus;frames 60;click Weapon;frames 30;" +
            "click ItemButton(Clone)/Button#2;screen";
        using (ServerStandIn server = new ServerStandIn())
        using (GameRun game = new GameRun())
        {
            PackageDownloadTests.CopyContent(server);
            string settings = Path.Combine(game.DataPath, "user_debugsettings.xml");
            // The content url points at a port from FreePort on which the server does not serve,
            // so the spear's model can't be fetched and the store shows "No internet connection".
            File.WriteAllText(settings, "<settings><item><id>content_server_url</id><value>http://127.0.0.1:" +
                ServerStandIn.FreePort() + "</value></item></settings>");
            string offline = game.Play(FightTests.KilledToMapWithTydeus + ToSpear + ";frames 30;screen");
            offline = offline.Substring(offline.IndexOf("> click Weapon"));
            Assert.Contains("DownloadInfoBar(Clone)/Title text \"No internet connection\"", Screens.At(offline, 2));
            // With the model missing, soft currency stays at 600 and no enabled SCBuyButton is
            // shown.
            Assert.Contains("AnchorTopRight/ValueSC text \"600\"", Screens.At(offline, 2));
            Assert.DoesNotContain("SCBuyButton [button]", Screens.At(offline, 2));
            Assert.DoesNotContain("Exception", offline);

            // The settings are rewritten to the running server's url. The new LiveRun is a new
            // start, so it reads them.
            File.WriteAllText(settings, "<settings><item><id>content_server_url</id><value>" + server.Url("") + "</value></item></settings>");
            using (FightTests.LiveRun run = new FightTests.LiveRun(game))
            {
                // The run waits for the initial cache copy before going to the store, so the model
                // request comes after it.
                run.SendUntil("frames 10", "Initial cache copy completed");
                string downloading = run.Send("frames 200;click NextButton;frames 30;" + ToSpear);
                // Frames keep running until SCBuyButton shows as an enabled button, which happens
                // once the model has downloaded.
                run.SendUntil("wait 1;screen", "SCBuyPanel/SCBuyButton [button]");
                string bought = run.Send("click SCBuyButton;frames 30;click Yes;frames 60;screen");
                Assert.Contains("Asking to load from server bundles/local/models_hero.zip", downloading);
                Assert.Contains("DownloadInfoBar(Clone)/Title text \"Downloading\"", downloading);
                Assert.DoesNotContain("DownloadInfoBar", bought);
                // The Bronze Spear costs 280, so 600 becomes 320.
                Assert.Contains("ECO.SC_SINK.Weapon Weapon value:280", bought);
                Assert.Contains("AnchorTopRight/ValueSC text \"320\"", bought);
                Assert.Contains("Top/Banner text \"Equipped\"", bought);
                Assert.Contains("Right/ItemTitle text \"Bronze Spear\"", bought);
                Assert.DoesNotContain("Exception", run.Log.ToString());
            }
        }
    }
}
