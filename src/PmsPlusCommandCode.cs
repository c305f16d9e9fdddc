/*
 * Single-letter values sent in the CC field.
 */
namespace Torvitro.HMS.KeyLock.Visionline
{
  public static class PmsPlusCommandCode
  {
    public const string IssueCard = "A";
    public const string ReadCard = "B";
    public const string ReadStatus = "C";
  }
}
