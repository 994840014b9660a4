/*
 * Ignores its input and returns a fixed table prefix plus a two-digit suffix cycling through 00,
 * 01 and 02.
 */
#region using

using System.Threading;

#endregion

internal class TransactionIdGenerator : ITextNormalizer
{
   private int _counter;

   public string Normalize(string text)
   {
      var index = _counter % 3;
      Interlocked.Increment(ref _counter);
      return StringTable.GetString(31849) + index.ToString().PadLeft(2, '0');
   }
}
