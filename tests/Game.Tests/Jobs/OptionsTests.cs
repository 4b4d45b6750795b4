// The options panel: music and effects toggles saved and read back on a second start, and the help, credits,
// privacy and customer-care tabs.
using Xunit;

public class OptionsTests
{
    [Fact]
    public void MusicToggleIsSavedAndTheTabsShowTheirTexts()
    {
        // Both Play calls share one GameRun, so the second start reads whatever the first one
        // saved; that is what turns the Music check below into a check that the setting was kept.
        using (GameRun game = new GameRun())
        {
            // Only MusicButton is clicked, so screen 1 expects Music "Off" and Sfx still "On".
            // PrivacyButton shows no tab of its own and is checked through the logged url, so
            // screen 4 is taken after GameCenterButton and shows the Customer care tab.
            string first = game.Play("frames 200;click OptionButton;click MusicButton;screen;click HelpButton;screen;" +
                "click CreditButton;frames 5;screen;click PrivacyButton;click GameCenterButton;screen");
            Assert.Contains("SettingsPanel/Music/State text \"Off\"", Screens.At(first, 1));
            Assert.Contains("SettingsPanel/Sfx/State text \"On\"", Screens.At(first, 1));
            Assert.Contains("OptionPanel/Title text \"Help\"", Screens.At(first, 2));
            Assert.Contains("HelpPanel/Grid/Text text \"Swipe to attack", Screens.At(first, 2));
            Assert.Contains("OptionPanel/Title text \"Credits\"", Screens.At(first, 3));
            Assert.Contains("CreditsPanel/Grid/Text(Clone) text \"CREDITS", Screens.At(first, 3));
            // The url opening is a log line rather than screen content, so the whole output is
            // searched.
            Assert.Contains("Opened url 'http://127.0.0.1/privacy'", first);
            Assert.Contains("OptionPanel/Title text \"Customer care\"", Screens.At(first, 4));

            string second = game.Play("frames 200;click OptionButton;screen");
            Assert.Contains("SettingsPanel/Music/State text \"Off\"", second);
            Assert.Contains("SettingsPanel/Sfx/State text \"On\"", second);
        }
    }
}
