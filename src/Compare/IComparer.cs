/*
 * Contract for a comparer that says whether it can compare and what the comparison finds.
 */
namespace torneTec.HostCoreServer.HWSystem.Compare
{
  public interface IComparer
  {
    bool CanCompare();

    bool Compare();
  }
}
