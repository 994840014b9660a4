/*
 * Exposes the values of one CommandTransactionLog, plus a separately held command type name, as
 * named context values from a message source. Reads and writes are matched against string-table
 * names. Writes go into the shared log object, so whoever holds the same CommandTransactionLog
 * sees them.
 */
#region using

using System;
using BELLAREN.AppCommon.Commands;
using BELLAREN.AppCommon.Transactions.Common;
using BELLAREN.Infrastructure;

#endregion

/// <summary>
/// Remote command trasaction context provider containing transaction log values.
/// </summary>
internal class TransactionLogContextValues : IContextValuesProvider, IDisposable, IContextValuesProviderAccess
{
   private readonly CommandTransactionLog _command;
   private string _transactionCommandFullType;

   public TransactionLogContextValues(CommandTransactionLog command, string transactionCommandFullType)
   {
      _command = command;
      _transactionCommandFullType = transactionCommandFullType;
   }

   public ActionSource ActionSource
   {
      get { return ActionSource.Message; }
   }

   /// <summary>
   /// Each table name maps to one value, mostly read through CommandTransactionLogValues. The
   /// command type name comes from the local field instead of the log.
   /// </summary>
   public string GetValue(string name)
   {
      if (name == StringTable.GetString(31861))
         return CommandTransactionLogValues.TransactionId(_command);
      if (name == StringTable.GetString(31852))
         return CommandTransactionLogValues.TransactionDate(_command);
      if (name == StringTable.GetString(31840))
         return CommandTransactionLogValues.TransactionTimeout(_command);
      if (name == StringTable.GetString(31874))
         return CommandTransactionLogValues.TransactionOwner(_command);
      if (name == StringTable.GetString(31922))
         return CommandTransactionLogValues.TransactionQueue(_command);
      if (name == StringTable.GetString(31954))
         return CommandTransactionLogValues.PodmiotId(_command);
      if (name == StringTable.GetString(30736))
         return CommandTransactionLogValues.UzytkownikId(_command);
      if (name == StringTable.GetString(30825))
         return _transactionCommandFullType;
      if (name == StringTable.GetString(30866))
         return CommandTransactionLogValues.CommandId(_command);

      // Any name that matches no entry yields null.
      return null!;
   }

   /// <summary>
   /// Matches against its own set of string-table entries, separate from the ones GetValue uses.
   /// Only four names are writable, and any other name is ignored without error.
   /// </summary>
   public void SetValue(string name, string value)
   {
      if (name == StringTable.GetString(30882))
         _command.PodmiotId = value;
      else if (name == StringTable.GetString(30938))
         _command.UzytkownikId = value;
      else if (name == StringTable.GetString(30942))
         _transactionCommandFullType = value;
      else if (name == StringTable.GetString(30930))
         _command.TransactionTimeout = value;
   }

   #region IDisposable Members

   public event EventHandler? Disposed;

   /// <summary>
   /// Holds no resources. Disposing only raises Disposed for any subscribers.
   /// </summary>
   public void Dispose()
   {
      Disposed?.Invoke(this, EventArgs.Empty);
   }
   #endregion
}
