// Stand-in for System.Transactions with a distributed transaction coordinator (MSDTC), which Mono
// refuses for more than one durable enlistment: only the members that 002 calls, coordinating the
// durable enlistments in process with two-phase commit. SqlClient keeps Mono's own System.Transactions.
using System.Collections.Generic;

namespace System.Transactions
{
    public enum EnlistmentOptions { None = 0, EnlistDuringPrepareRequired = 1 }

    public interface IEnlistmentNotification
    {
        void Prepare(PreparingEnlistment preparingEnlistment);
        void Commit(Enlistment enlistment);
        void Rollback(Enlistment enlistment);
        void InDoubt(Enlistment enlistment);
    }

    public class TransactionAbortedException : Exception
    {
        public TransactionAbortedException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class Enlistment
    {
        internal Enlistment() { }

        /// <summary>The resource manager has finished with this phase; nothing in process waits for it.</summary>
        public void Done() { }
    }

    /// <summary>Carries a resource manager's vote in the prepare phase.</summary>
    public class PreparingEnlistment : Enlistment
    {
        internal bool prepared, forcedRollback;

        public void Prepared() { prepared = true; }

        public void ForceRollback() { forcedRollback = true; }
    }

    /// <summary>The ambient transaction and its durable enlistments, in the order they enlisted.</summary>
    public class Transaction
    {
        [ThreadStatic]
        private static Transaction current;

        internal readonly List<IEnlistmentNotification> enlisted = new List<IEnlistmentNotification>();

        public static Transaction Current
        {
            get { return current; }
            internal set { current = value; }
        }

        public Enlistment EnlistDurable(Guid resourceManagerIdentifier, IEnlistmentNotification enlistmentNotification, EnlistmentOptions enlistmentOptions)
        {
            enlisted.Add(enlistmentNotification);
            return new Enlistment();
        }

        /// <summary>
        /// Asks each enlistment to prepare, in order. When all vote Prepared each one commits; when
        /// one forces a rollback every other one rolls back and the transaction is aborted.
        /// </summary>
        internal void CommitTwoPhase()
        {
            for (int i = 0; i < enlisted.Count; i++)
            {
                PreparingEnlistment vote = new PreparingEnlistment();
                enlisted[i].Prepare(vote);
                if (vote.forcedRollback || !vote.prepared)
                {
                    Exception failure = Rollback(enlisted[i]);
                    throw new TransactionAbortedException("The transaction has aborted.", failure);
                }
            }
            Exception first = null;
            foreach (IEnlistmentNotification notification in enlisted)
            {
                try { notification.Commit(new Enlistment()); }
                catch (Exception ex) { first = first ?? ex; }
            }
            if (first != null)
                throw first;
        }

        /// <summary>Tells every enlistment but the one that voted against to roll back; returns the first failure.</summary>
        internal Exception Rollback(IEnlistmentNotification except)
        {
            Exception first = null;
            foreach (IEnlistmentNotification notification in enlisted)
            {
                if (notification == except)
                    continue;
                try { notification.Rollback(new Enlistment()); }
                catch (Exception ex) { first = first ?? ex; }
            }
            return first;
        }
    }

    /// <summary>Makes a new ambient transaction; Dispose commits it if Complete was called, else rolls it back.</summary>
    public class TransactionScope : IDisposable
    {
        private readonly Transaction previous = Transaction.Current;
        private readonly Transaction transaction = new Transaction();
        private bool complete, disposed;

        public TransactionScope()
        {
            Transaction.Current = transaction;
        }

        public void Complete() { complete = true; }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            Transaction.Current = previous;
            if (complete)
                transaction.CommitTwoPhase();
            else
                transaction.Rollback(null);
        }
    }
}
