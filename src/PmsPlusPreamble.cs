/*
 * Field keys used when building and reading commands. Each must be exactly two characters, because
 * parsing splits the key from the value at index two.
 */
namespace Torvitro.HMS.KeyLock.Visionline
{
  internal static class PmsPlusPreamble
  {
    public const string CheckinTime = "CI";
    public const string CheckoutTime = "CO";
    public const string Command = "CC";
    public const string EncoderAddress = "EA";
    /// <summary>
    /// Read back as the card status text when a card is read.
    /// </summary>
    public const string ErrorText = "ET";
    public const string GuestRoom = "GR";
    public const string IssueOperatorId = "IO";
    public const string Joiner = "JR";
    public const string ResultCode = "RC";
    public const string TerminalAddress = "TA";
    public const string UserSurname = "US";
    public const string CommonRoom = "CR";
    public const string Track2 = "T2";
    public const string SerialNumber = "SR";
    public const string AnswerMode = "AM";
  }
}
