/*
 * Builds, from the command handler map, the set of command types marked with
 * TransactionCommandAttribute and a map from AutoTransactionAttribute types to their timeouts.
 * Subscribe fills both; before it runs, every query returns false or null. Lookups use the
 * command's exact runtime type.
 */
#region using

using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

#endregion

/// <summary>
/// Map of transactionable commands. Reacts on <see cref="TransactionCommandAttribute"/> diclaration over handled command.
/// </summary>
internal class TransactionCommandPolicy : ICommandRetryPolicy
{
   private readonly ICommandHandlerMap _commandMap;
   readonly HashSet<Type>  HandledTypes = new HashSet<Type>();
   private readonly ConcurrentDictionary<Type, int?> _timeoutMap = new ConcurrentDictionary<Type, int?>();

   public TransactionCommandPolicy(ICommandHandlerMap commandMap)
   {
      _commandMap = commandMap;
   }

   public void Subscribe()
   {
      // Attributes are read with inherit set to true, so a type in the index also counts when only
      // its base class carries the attribute.
      foreach (var (cmdType, _) in _commandMap.Index)
      {
         if (HasAttribute<TransactionCommandAttribute>(cmdType))
            HandledTypes.Add(cmdType);


         var atrtibute = GetAttribute<AutoTransactionAttribute>(cmdType);
         if(atrtibute != null)
            _timeoutMap.TryAdd(cmdType, atrtibute.Timeout);
      }
   }

   internal static T? GetAttribute<T>(Type cmdType) where T : class =>
      cmdType.GetCustomAttributes(typeof(T), true).FirstOrDefault() as T;
   
   internal static bool HasAttribute<T>(Type type)
   {
      var attr = type.GetCustomAttributes(typeof(T), true);
      return attr.Any();
   }

   /// <summary>
   /// Exact type match only: a subclass of a listed type is not a transaction command unless the
   /// subclass itself was in the index.
   /// </summary>
   public bool IsTransaction(ICommandDto? cmd) =>
      cmd != null && HandledTypes.Contains(cmd.GetType());

   public bool IsAutoTransaction(ICommandDto? cmd) =>
      cmd != null && _timeoutMap.ContainsKey(cmd.GetType());

   /// <summary>
   /// Returns the AutoTransactionAttribute timeout. A null result can mean either no attribute or
   /// an attribute with a null timeout; IsAutoTransaction tells the two apart.
   /// </summary>
   public int? GetRetryDelay(ICommandDto? cmd)
   {
      if (cmd != null && _timeoutMap.TryGetValue(cmd.GetType(), out var timeout))
         return timeout;

      return null;
   }
}
