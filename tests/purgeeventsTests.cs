/*
 * Runs the purge program's assembly as a separate dotnet process against a fresh realm file, then
 * checks its exit status, printed lines and the file afterwards. Run writes Realm into a new
 * folder on each call, so no case sees another's changes.
 */
using System;
using System.Diagnostics;
using System.IO;
using com.lanritro.nirvana.apps;
using Xunit;

public class purgeeventsTests
{
    const String Realm = "[/sample/orders]\n0 colour=red size=3\n1 colour=blue size=12\n2 colour=red size=20\n[/sample/orders/archive]\n0 colour=red size=1\n[/other]\n0 colour=red size=3\n";
    /// <summary>
    /// Events 0 and 1 leave /sample/orders and event 0 leaves its archive channel; event 0 on
    /// /other stays because /other is not under the purged name.
    /// </summary>
    const String Purged = "[/sample/orders]\n2 colour=red size=20\n[/sample/orders/archive]\n[/other]\n0 colour=red size=3\n";
    /// <summary>
    /// For the range 0 to 2 with the filter, only red events with size below 5 go: 0 on orders
    /// (size 3) and 0 on the archive (size 1), while 1 is blue and 2 has size 20.
    /// </summary>
    const String Filtered = "[/sample/orders]\n1 colour=blue size=12\n2 colour=red size=20\n[/sample/orders/archive]\n[/other]\n0 colour=red size=3\n";

    // Runs the program as its own process in a new folder holding the realm file localhost_9000.realm.
    static (int status, String output, String realm) Run(params String[] args)
    {
        String folder = Directory.CreateTempSubdirectory().FullName;
        String realmFile = Path.Combine(folder, "localhost_9000.realm");
        File.WriteAllText(realmFile, Realm);
        ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
        start.ArgumentList.Add(typeof(purgeevents).Assembly.Location);
        foreach (String arg in args)
        {
            start.ArgumentList.Add(arg);
        }
        using Process process = Process.Start(start);
        String output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        String realm = File.ReadAllText(realmFile);
        Directory.Delete(folder, true);
        return (process.ExitCode, output, realm);
    }

    /// <summary>
    /// The first address has no realm file, so success here needs the second address; an empty
    /// filter expects the same file as no filter.
    /// </summary>
    [Theory]
    [InlineData(Purged, "0", "1")]
    [InlineData(Purged, "0", "1", "")]
    [InlineData(Filtered, "0", "2", "colour = 'red' and size < 5")]
    public void PurgesTheRangeOnTheChannelAndTheOnesUnderIt(String expected, params String[] range)
    {
        (int status, String output, String realm) = Run(["nsp://otherhost:9000,nsp://localhost:9000", "/sample/orders", .. range]);
        Assert.Equal(0, status);
        String between = "Purged all events between " + range[0] + " and " + range[1] + " on ";
        Assert.Equal(between + "/sample/orders\n" + between + "/sample/orders/archive\n", output);
        Assert.Equal(expected, realm);
    }

    [Theory]
    [InlineData(1, "Usage", "nsp://localhost:9000", "/sample/orders", "0")]
    [InlineData(1, "Usage", "nsp://localhost:9000", "/sample/orders", "0", "1", "colour", "=", "red")]
    [InlineData(1, "check your RNAME", "nsp://localhost:9001", "/sample/orders", "0", "1")]
    [InlineData(0, "Illegal Argument", "nsp://localhost:9000", "/sample/orders", "0", "1", "colour ~ red")]
    public void TellsAFailureAndPurgesNothing(int expectedStatus, String expectedOutput, params String[] args)
    {
        (int status, String output, String realm) = Run(args);
        Assert.Equal(expectedStatus, status);
        Assert.Contains(expectedOutput, output);
        Assert.Equal(Realm, realm);
    }
}
