// A hero's model as the store builds it again for an armour, weapon or shield preview: once its body and hands are
// cached, they come back at once, and the model reports itself loaded once, after its last part.
using UnityEngine;
using Xunit;

[Collection("engine")]
public class HeroModelTests
{
    [Fact]
    public void AModelBuiltAgainFromCachedPartsReportsItselfLoadedOnce()
    {
        InProcessGame.Boot();
        PlayerInfoData hercules = Main.Instance.playerProfile.PlayerManager.GetPlayerById("hero_hercules");
        int loaded = 0;
        PlayerInfoData.OnModelInitialized count = () => loaded++;
        hercules.onModelInitialized += count;
        try
        {
            hercules.CreateModel();
            for (int i = 0; i < 90 && hercules.Model.IsWaitingForLoad; i++)
            {
                EngineLoop.Step(1f / 30f);
            }
            loaded = 0;
            hercules.CreateModel();
            Assert.False(hercules.Model.IsWaitingForLoad);
            Assert.Equal(1, loaded);
        }
        finally
        {
            hercules.onModelInitialized -= count;
        }
    }
}
