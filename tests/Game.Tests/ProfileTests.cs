// The profile round trip: Save writes the profile swizzled (HdSwizzle) to auto.bin, Load reads it back; a damaged
// file is refused.
using System;
using System.IO;
using System.Text;
using Xunit;

[Collection("engine")]
public class ProfileTests
{
    [Fact]
    public void SavedProfileLoadsBackAndADamagedFileIsRefused()
    {
        string data = InProcessGame.Boot();
        PlayerClientProfile profile = Main.Instance.playerProfile;
        DateTime refill = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        profile.SetSoftCurrency(1234);
        profile.SetHardCurrency(56);
        profile.AddScore(789);
        profile.SetLastEnergyUpdateTime(refill);
        Assert.True(profile.Save());

        byte[] file = File.ReadAllBytes(Path.Combine(data, "auto.bin"));
        Assert.DoesNotContain("<profile>", Encoding.UTF8.GetString(file));
        HdSwizzle.decode(file, file.Length);
        Assert.Contains("<profile>", Encoding.UTF8.GetString(file));

        PlayerClientProfile loaded = new PlayerClientProfile();
        Assert.True(loaded.Load());
        Assert.Equal(1234, loaded.CurrentSoftCurrency);
        Assert.Equal(56, loaded.CurrentHardCurrency);
        Assert.Equal(789, loaded.PlayerScore);
        Assert.Equal(refill, loaded.LastEnergyUpdateTime);

        File.WriteAllBytes(Path.Combine(data, "auto.bin"), Encoding.UTF8.GetBytes("<profile><unclosed>"));
        Assert.False(new PlayerClientProfile().Load());
    }
}
