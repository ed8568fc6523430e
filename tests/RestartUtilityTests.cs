/*
 * Exercises RestartUtility.StartAgentService against the file-backed ServiceController stub. Each
 * test writes a status word into the agent's service file, runs the method with console output
 * captured, then checks the printed message and the file left behind. The constructor points
 * SERVICE_STATE_DIR at a fresh temporary folder, which the stub reads when constructed.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Brimerel.Agent.ServiceRestart.Tests
{
  public class RestartUtilityTests
  {
    private readonly string _serviceFile;

    public RestartUtilityTests()
    {
      // xUnit builds a new instance per test, so each test gets its own empty folder.
      string dir = Directory.CreateTempSubdirectory().FullName;
      Environment.SetEnvironmentVariable("SERVICE_STATE_DIR", dir);
      this._serviceFile = Path.Combine(dir, RestartUtility.AgentServiceName);
    }

    private static string Run()
    {
      StringWriter output = new StringWriter();
      Console.SetOut(output);
      RestartUtility.StartAgentService();
      return output.ToString();
    }

    [Fact]
    public void StartsStoppedService()
    {
      File.WriteAllText(this._serviceFile, "Stopped");
      Assert.Contains("Service has restarted", Run());
      Assert.Equal("Running", File.ReadAllText(this._serviceFile));
    }

    [Theory]
    [InlineData("Running")]
    [InlineData("StartPending")]
    public void LeavesRunningServiceAlone(string status)
    {
      File.WriteAllText(this._serviceFile, status);
      Assert.Contains("Service is already running", Run());
      Assert.Equal(status, File.ReadAllText(this._serviceFile));
    }

    [Fact]
    public void WaitsForStopPendingServiceThenStarts()
    {
      File.WriteAllText(this._serviceFile, "StopPending");
      new Thread(() =>
      {
        // The delay lets Run see StopPending first, so the waiting message appears before the
        // status flips.
        Thread.Sleep(1000);
        // Moved in whole, so that no half-written file is read.
        File.WriteAllText(this._serviceFile + ".new", "Stopped");
        File.Move(this._serviceFile + ".new", this._serviceFile, true);
      }).Start();
      string output = Run();
      Assert.Contains("Start waiting for service to get stopped", output);
      Assert.Contains("Service has restarted", output);
    }

    [Fact]
    public void ReportsMissingServiceWithoutThrowing()
    {
      // No file is written, so the stub's Status throws its not-found error.
      Assert.Contains("Error while starting service", Run());
    }

    [Fact]
    public void OverlappingCallReturnsAtOnce()
    {
      RestartUtility._isRestartRunning = true;
      try
      {
        Assert.Equal("", Run());
      }
      finally
      {
        // The flag is static, so it is reset even on failure.
        RestartUtility._isRestartRunning = false;
      }
    }
  }
}
