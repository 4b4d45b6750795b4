// The n-th printout of the "screen" command (1-based) in a Runner output, without the log lines of later commands.
public static class Screens
{
    public static string At(string output, int n)
    {
        int at = -1;
        for (int i = 0; i < n; i++)
        {
            at = output.IndexOf("> screen\n", at + 1);
        }
        int end = output.IndexOf("\n> ", at + 1);
        return output.Substring(at, (end < 0 ? output.Length : end) - at);
    }
}
