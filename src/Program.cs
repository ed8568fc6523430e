/*
 * Console entry point: one start attempt, then waits for Enter.
 */
namespace Brimerel.Agent.ServiceRestart
{
  public class Program
  {
    private static void Main(string[] args)
    {
      RestartUtility.StartAgentService();
      System.Console.ReadLine();
    }
  }
}
