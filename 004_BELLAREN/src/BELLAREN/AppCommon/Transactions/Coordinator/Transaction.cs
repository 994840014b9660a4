/*
 * Holds a transaction's fixed identity data, a log list and a guarded state machine. Every read or
 * write of _logs and _state happens under the _syncRoot lock. Logs are accepted only while the
 * state is NEW. SetState allows NEW to move to COMMITTING, ROLLBACKING or EXPIRING. COMMITTING may
 * then move only to COMMITTED, and ROLLBACKING only to ROLLBACKED. EXPIRING moves to EXPIRED and
 * ignores any other request. Any other transition throws ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Extensions;
using JetBrains.Annotations;
using KellermanSoftware.CompareNetObjects;
using Newtonsoft.Json.Linq;
using NHibernate.Connection;

namespace BELLAREN.AppCommon.Transactions.Coordinator
{
    public class Transaction : ITransactionBase
    {
        private readonly object _syncRoot = new object();
        private readonly List<object> _logs = new List<object>();
        private TransactionState _state;
        private readonly string _transactionDescription;
        private readonly string _transactionId;
        private readonly string _transactionQueue;
        private readonly DateTime _transactionDate;
        private readonly int? _transactionTimeout;
        private readonly string _transactionOwner;

        /// <summary>
        /// The constructor never sets _state, so a new transaction starts at the enum's default
        /// value.
        /// </summary>
        public Transaction([NotNull]string transactionId, [NotNull]string transactionQueue, DateTime transactionDate, string transactionOwner, DateTime dataUtworzenia, string idPodmiotWlascicielBiznesowy,string transactionDescription = null, int? transactionTimeout = null)
        {  
            _transactionTimeout = transactionTimeout;
            _transactionId = transactionId;
            _transactionQueue = transactionQueue;
            _transactionDate = transactionDate;
            _transactionOwner = transactionOwner;
            DataUtworzenia = dataUtworzenia;
            IdPodmiotWlascicielBiznesowy = idPodmiotWlascicielBiznesowy;
            _transactionDescription = transactionDescription;
        }

        public string TransactionDescription
        {
            get => _transactionDescription;
        }


        public string TransactionId
        {
            get => _transactionId;
        }

        public string TransactionQueue
        {
            get => _transactionQueue;
        }

        public DateTime TransactionDate
        {
            get => _transactionDate;
        }

        public int? TransactionTimeout
        {
            get => _transactionTimeout;
        }

        public string TransactionOwner
        {
            get => _transactionOwner;           
        }

        public DateTime DataUtworzenia { get; }

        public string IdPodmiotWlascicielBiznesowy { get; }

        public IReadOnlyList<object> Logs
        {
            get
            {
                // The getter returns a copy taken under the lock, so callers can enumerate it
                // while other threads call AddLog.
                lock (_syncRoot)
                    return _logs.ToList();
            }
        }

        public TransactionState State => _state;

        public bool AddLog(object log)
        {
            var ok = false;

            lock (_syncRoot)
            {
                // Once the state has left NEW, a log is dropped and the method reports false
                // instead of throwing.
                if (_state == TransactionState.NEW)
                {
                    _logs.Add(log);
                    ok = true;
                }
            }

            return ok;
        }     

        public bool SetState(TransactionState newState)
        {
            lock (_syncRoot)
            {
                // The handler is chosen by the current state. COMMITTED, ROLLBACKED, EXPIRED and
                // any other value reach the default branch, so a finished transaction throws on
                // every further request. The exception message is the current state's name.
                switch (_state)
                {
                    case TransactionState.NEW:
                        _state = EnterNewState(newState);
                        break;
                    case TransactionState.EXPIRING:
                        _state = EnterExpiringState(newState);
                        break;
                    case TransactionState.COMMITTING:
                        _state = EnterCommittingState(newState);
                        break;
                    case TransactionState.ROLLBACKING:
                        _state = EnterRollbackingState(newState);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(_state.ToString());
                }

                // The result is false only when the EXPIRING handler leaves the state unchanged.
                // For example, a transaction in EXPIRING that is asked for COMMITTING stays
                // EXPIRING and returns false.
                return _state == newState;
            }
        }

        /// <summary>
        /// Each Enter helper assigns _state itself and also returns it, and SetState then stores
        /// the same value again. The helpers run only inside SetState's lock.
        /// </summary>
        private TransactionState EnterNewState(TransactionState newState)
        {
            switch (newState)
            {
                case TransactionState.COMMITTING:
                    return _state = newState;
                case TransactionState.ROLLBACKING:
                    return _state = newState;
                case TransactionState.EXPIRING:
                    return _state = newState;
                default:
                    // Asking NEW to become NEW, or to jump straight to a final state, throws here.
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        private TransactionState EnterCommittingState(TransactionState newState)
        {
            if (newState == TransactionState.COMMITTED)
            {
                return _state = newState;
            }

            throw new ArgumentOutOfRangeException();
        }

        private TransactionState EnterRollbackingState(TransactionState newState)
        {
            if (newState == TransactionState.ROLLBACKED)
            {
                return _state = newState;
            }

            throw new ArgumentOutOfRangeException();
        }

        private TransactionState EnterExpiringState(TransactionState newState)
        {
            // Any request other than EXPIRED returns the current state unchanged, which makes
            // SetState return false without throwing.
            if (newState == TransactionState.EXPIRED)
            {
                return _state = newState;
            }
            // Nie wyjatek jest OK bo commit czy rollback w czasie expirowania cofa expired i przywraca stan commiting lub rollbacking
            return _state;
        }

    }
}
