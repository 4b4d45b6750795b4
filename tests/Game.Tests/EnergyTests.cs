// Energy refill timing (HdEnergyManager with Settings.xml: MaxEnergy 10, one energy every 600 s).
using System;
using Xunit;

[Collection("engine")]
public class EnergyTests
{
    [Fact]
    public void EnergyRefillsPerWholeIntervalKeepsTheRestAndIgnoresTimeSpentFull()
    {
        InProcessGame.Boot();
        HdEnergyManager energy = Singleton<HdEnergyManager>.Instance;
        PlayerClientProfile profile = Main.Instance.playerProfile;

        // Energy never passes the maximum; dropping from full restarts the timer instead of refilling at once.
        energy.FullyReplenish();
        energy.AddEnergy(50);
        Assert.Equal(10, energy.CurrentEnergy);
        energy.Update();
        profile.SetLastEnergyUpdateTime(DateTime.UtcNow.AddHours(-5));
        energy.Initialize();
        energy.AddEnergy(-2);
        energy.Update();
        Assert.Equal(8, energy.CurrentEnergy);
        Assert.InRange(energy.GetTimeForFullRefill().TotalSeconds, 590, 600);

        // 25 minutes since the last refill at 3/10: two energy, and the 5 minutes left over count toward the next.
        profile.SetEnergy(3);
        profile.SetLastEnergyUpdateTime(DateTime.UtcNow.AddSeconds(-1500));
        energy.Initialize();
        energy.Update();
        Assert.Equal(5, energy.CurrentEnergy);
        Assert.InRange(energy.GetTimeForFullRefill().TotalSeconds, 290, 300);
        energy.Update();
        Assert.Equal(5, energy.CurrentEnergy);
    }
}
