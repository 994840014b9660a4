#region using

using BELLAREN.Infrastructure.Commands;

#endregion

namespace BELLAREN.AppCommon.Transactions.Common
{
   /// <summary>
   /// Represents transaction engine command. Prevent enders loop.
   /// </summary>
   public abstract class TransactionCommandBase : CommandDtoBase
   {
      /// <summary>
      /// Being abstract, this class is only used through concrete transaction engine commands,
      /// which the registrar sends without wrapping them in a log.
      /// </summary>
      protected TransactionCommandBase()
      {
      }
   }
}
