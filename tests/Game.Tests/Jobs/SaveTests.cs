// The profile saved swizzled to auto.bin and loaded on the next start (its session count goes on), a damaged
// save falling back to the default profile, and the cloud save's sign-in answering "not signed in".
using System.IO;
using System.Text;
using Xunit;

public class SaveTests
{
    static string Decoded(string path)
    {
        byte[] data = File.ReadAllBytes(path);
        HdSwizzle.decode(data, data.Length);
        return Encoding.UTF8.GetString(data);
    }

    [Fact]
    public void ProfileIsSavedSwizzledAndLoadedOnTheNextStart()
    {
        using (GameRun game = new GameRun())
        {
            string file = Path.Combine(game.DataPath, "auto.bin");
            string first = game.Play("frames 200");
            Assert.Contains("DDD: onGPGSLoginFailed.", first);
            Assert.DoesNotContain("<profile>", File.ReadAllText(file));
            Assert.Contains("<SessionId>1</SessionId>", Decoded(file));
            Assert.Contains("<tutorial>Welcome_Tutorial</tutorial>", Decoded(file));

            game.Play("frames 200");
            Assert.Contains("<SessionId>2</SessionId>", Decoded(file));

            File.WriteAllText(file, "damaged");
            string third = game.Play("frames 200;screen");
            Assert.Contains("XmlException", third);
            Assert.Contains("ValueSC text \"500\"", third);
            Assert.Contains("<SessionId>1</SessionId>", Decoded(file));
        }
    }
}
