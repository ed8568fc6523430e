// Stand-in for the Windows service control manager, which this machine lacks. Each service is a
// file named after it in the folder SERVICE_STATE_DIR names (the current folder where unset),
// holding its status word.
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
  public enum ServiceControllerStatus
  {
    Stopped,
    StartPending,
    StopPending,
    Running
  }

  public class ServiceController : IDisposable
  {
    private readonly string _path;

    public ServiceController(string name)
    {
      this._path = Path.Combine(Environment.GetEnvironmentVariable("SERVICE_STATE_DIR") ?? ".", name);
    }

    public ServiceControllerStatus Status
    {
      get
      {
        if (!File.Exists(this._path))
          throw new InvalidOperationException("Service '" + Path.GetFileName(this._path) + "' was not found.");
        return Enum.Parse<ServiceControllerStatus>(File.ReadAllText(this._path).Trim());
      }
    }

    public void Start()
    {
      File.WriteAllText(this._path, "Running");
    }

    public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
    {
      DateTime end = DateTime.UtcNow + timeout;
      while (this.Status != desiredStatus)
      {
        if (DateTime.UtcNow > end)
          throw new TimeoutException("The service did not reach " + desiredStatus + " in time.");
        Thread.Sleep(100);
      }
    }

    public void Dispose()
    {
    }
  }
}
