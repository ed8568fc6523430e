/*
 * Starts the named Windows service through ServiceController, first waiting out a pending stop,
 * within one shared 30-second budget and with console progress messages. A static flag makes
 * overlapping calls return at once; it is cleared only after a 3-second pause in finally.
 */
using System;
using System.ServiceProcess;
using System.Threading;

namespace Brimerel.Agent.ServiceRestart
{
  public static class RestartUtility
  {
    public static string AgentServiceName = "Brimerel.AlmanacAgent.Service";
    public static string AgentServiceRestartName = "Brimerel.Agent.ServiceRestart.exe";
    public static bool _isRestartRunning = false;

    public static void StartAgentService()
    {
      // A call made while another is in progress returns without printing anything.
      if (RestartUtility._isRestartRunning)
        return;
      try
      {
        RestartUtility._isRestartRunning = true;
        System.Console.WriteLine("Starting windows service '" + RestartUtility.AgentServiceName + "' (Almanac Agent).");
        using ServiceController serviceController = new ServiceController(RestartUtility.AgentServiceName);
        int startTickCount = Environment.TickCount;
        System.TimeSpan timeout = System.TimeSpan.FromMilliseconds(30000);
        // StartPending counts as running, so a start already under way is not repeated.
        if (serviceController.Status == ServiceControllerStatus.Running || serviceController.Status == ServiceControllerStatus.StartPending)
        {
          System.Console.WriteLine("Service is already running. ");
        }
        else
        {
          if (serviceController.Status == ServiceControllerStatus.StopPending)
          {
            System.Console.WriteLine("Start waiting for service to get stopped");
            serviceController.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
          }
          // Time spent waiting for the stop comes out of the budget: 12,000 ms elapsed leaves
          // 18,000 ms to reach Running.
          timeout = System.TimeSpan.FromMilliseconds(30000 - (Environment.TickCount - startTickCount));
          serviceController.Start();
          serviceController.WaitForStatus(ServiceControllerStatus.Running, timeout);
          System.Console.WriteLine("Service has restarted ");
        }
      }
      catch (System.Exception ex)
      {
        // Start failures and WaitForStatus timeouts are only printed, never rethrown.
        System.Console.WriteLine("Error while starting service: '" + ex.Message + "'. ");
      }
      finally
      {
        // The flag stays set during this sleep, so calls arriving then are still turned away.
        System.Threading.Thread.Sleep(3000);
        RestartUtility._isRestartRunning = false;
      }
    }
  }
}
