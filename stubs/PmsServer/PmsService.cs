// Stand-in for the PMS services: one service object doing the accounting, credit, provider, patient and appointment work.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Patterson.Services.AccountService;
using Patterson.Services.PatientService;
using Patterson.Services.ProviderService;
using Patterson.Services.ScheduleService;

namespace PmsServer
{
    /// <summary>
    /// Serves every contract from the in-memory data and prints one line for each change it makes.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class PmsService : IAccountingService, IUnassignedCreditService, IProviderService, IPatientService, IAppointmentDataService
    {
        private readonly PmsData _data;
        private readonly Dictionary<string, Provider> _providers;
        private readonly Dictionary<string, Patient> _patients;
        private readonly List<Subscription> _subscriptions = new List<Subscription>();
        private int _nextTranNum;
        private int _nextDetailId;
        private int _nextAppointmentId;

        public PmsService(PmsData data)
        {
            _data = data;
            _providers = new Dictionary<string, Provider>(data.Providers, StringComparer.OrdinalIgnoreCase);
            _patients = new Dictionary<string, Patient>(data.Patients, StringComparer.OrdinalIgnoreCase);
            _nextTranNum = data.Transactions.Select(t => t.TranNum).DefaultIfEmpty(0).Max() + 1;
            _nextDetailId = data.Transactions.SelectMany(t => t.DetailList ?? new List<TransactionDetail>()).Select(d => d.DetailId).DefaultIfEmpty(0).Max() + 1;
            _nextAppointmentId = data.Appointments.Select(a => a.AppointmentId).DefaultIfEmpty(0).Max() + 1;
        }

        public void GetTransactionByTranNum(int tranNum, ref TransactionHeader transaction)
        {
            lock (_data)
            {
                TransactionHeader stored = Find(tranNum);
                if (stored != null)
                {
                    transaction = stored;
                }
                else
                {
                    transaction = transaction ?? new TransactionHeader();
                    transaction.TranNum = -1;
                }
            }
        }

        /// <summary>
        /// The transactions with a balance (open charges, unapplied credits) whose responsible party or detail patient is one of the comma-separated ids.
        /// </summary>
        public List<TransactionHeader> GetUnPaidDebitTransactionsByPatientIds(string patientIds)
        {
            var ids = new HashSet<string>((patientIds ?? string.Empty).Split(',').Select(i => i.Trim()), StringComparer.OrdinalIgnoreCase);
            lock (_data)
            {
                return _data.Transactions.Where(t => t.Balance > 0 && (ids.Contains(t.RespPartyId ?? string.Empty) || (t.DetailList ?? new List<TransactionDetail>()).Any(d => ids.Contains(d.PatientId ?? string.Empty)))).OrderBy(t => t.TranNum).ToList();
            }
        }

        public void UpdateTransaction(ref TransactionHeader transaction, string userId, DateTime date, bool applyWalkout, bool onlyOutstanding, bool withParent)
        {
            lock (_data)
            {
                int tranNum = transaction.TranNum;
                int index = _data.Transactions.FindIndex(t => t.TranNum == tranNum);
                if (index < 0)
                {
                    return;
                }
                _data.Transactions[index] = transaction;
                Console.WriteLine("updated transaction {0} {1} amount {2:0.00} balance {3:0.00} paid primary {4:0.00} paid secondary {5:0.00} by {6}", transaction.TranNum, transaction.TranType, transaction.Amount, transaction.Balance, transaction.PaidPrimary, transaction.PaidSecondary, userId);
            }
            try
            {
                OperationContext.Current.GetCallbackChannel<IAccountingCallback>().TransactionUpdated(new List<TransactionHeader> { transaction }, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("callback failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Stores a new transaction under the next TranNum; each detail applied to a stored transaction lowers its balance, the rest stays as unapplied credit (a negative balance).
        /// </summary>
        public void CreateTransaction(ref TransactionHeader transaction, Provider owner)
        {
            lock (_data)
            {
                if (!_patients.ContainsKey(transaction.RespPartyId ?? string.Empty))
                {
                    throw new FaultException("No patient " + transaction.RespPartyId + " is responsible party here.");
                }
                transaction.TranNum = _nextTranNum++;
                transaction.DetailList = transaction.DetailList ?? new List<TransactionDetail>();
                transaction.TransactionDate = transaction.TransactionDate ?? transaction.TranDate;
                transaction.Adjustment = transaction.TranType != TransactionType.Procedure;
                decimal unapplied = 0;
                var lines = new List<string>();
                int line = 1;
                foreach (TransactionDetail detail in transaction.DetailList)
                {
                    detail.DetailId = _nextDetailId++;
                    detail.TranNum = transaction.TranNum;
                    detail.LineNumber = line++;
                    TransactionHeader target = detail.AppliedTo > 0 ? Find(detail.AppliedTo.Value) : null;
                    if (target != null)
                    {
                        target.Balance -= Math.Abs(detail.Amount);
                        lines.Add(string.Format("{0:0.00} to {1} (balance {2:0.00})", detail.Amount, target.TranNum, target.Balance));
                    }
                    else
                    {
                        unapplied += Math.Abs(detail.Amount);
                        lines.Add(string.Format("{0:0.00} unapplied", detail.Amount));
                    }
                }
                transaction.Balance = -unapplied;
                _data.Transactions.Add(transaction);
                Console.WriteLine("created transaction {0} {1} amount {2:0.00} party {3} practice {4} statement {5} by {6}: {7}", transaction.TranNum, transaction.TranType, transaction.Amount, transaction.RespPartyId, transaction.PracticeId, transaction.StatementNum, owner?.FullName ?? transaction.UserId, string.Join("; ", lines));
            }
        }

        public void GetAgedBalanceByResponsibleParty(string responsiblePartyId, ref AgedBalance agedBalance)
        {
            lock (_data)
            {
                agedBalance = new AgedBalance { Balance = _data.Transactions.Where(t => string.Equals(t.RespPartyId, responsiblePartyId, StringComparison.OrdinalIgnoreCase)).Sum(t => t.Balance) };
            }
        }

        /// <summary>
        /// For each responsible party of a transaction in the TranNum range, applies its unapplied credits to its open charges, where the charge or the credit lies in the range.
        /// </summary>
        public void AutoAssignUnassignedCredits(int fromTranNum, int toTranNum, bool overridePermissions, DateTime date, string userId)
        {
            int low = Math.Min(fromTranNum, toTranNum);
            int high = Math.Max(fromTranNum, toTranNum);
            var progress = new List<string>();
            lock (_data)
            {
                Func<TransactionHeader, bool> inRange = t => t.TranNum >= low && t.TranNum <= high;
                foreach (string party in _data.Transactions.Where(inRange).Select(t => t.RespPartyId).Distinct().ToList())
                {
                    List<TransactionHeader> partyTransactions = _data.Transactions.Where(t => t.RespPartyId == party).OrderBy(t => t.TranNum).ToList();
                    foreach (TransactionHeader credit in partyTransactions.Where(t => t.Balance < 0))
                    {
                        foreach (TransactionHeader charge in partyTransactions.Where(t => t.Balance > 0 && (inRange(t) || inRange(credit))))
                        {
                            decimal amount = Math.Min(charge.Balance, -credit.Balance);
                            if (amount <= 0)
                            {
                                break;
                            }
                            charge.Balance -= amount;
                            credit.Balance += amount;
                            credit.DetailList.Add(new TransactionDetail { DetailId = _nextDetailId++, TranNum = credit.TranNum, LineNumber = credit.DetailList.Count + 1, Amount = -amount, AppliedTo = charge.TranNum, UserId = userId, DateEntered = date });
                            string message = string.Format("assigned credit {0} {1:0.00} to {2} (balance {3:0.00}, credit left {4:0.00})", credit.TranNum, amount, charge.TranNum, charge.Balance, -credit.Balance);
                            Console.WriteLine(message);
                            progress.Add(message);
                        }
                    }
                }
            }
            try
            {
                IUnassignedCreditsCallback callback = OperationContext.Current.GetCallbackChannel<IUnassignedCreditsCallback>();
                for (int i = 0; i < progress.Count; i++)
                {
                    callback.UpdateUnassignedCreditProgress(progress[i], i + 1, progress.Count, (i + 1) * 100 / progress.Count, false);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("callback failed: " + ex.Message);
            }
        }

        public void GetProviderById(string providerId, ref Provider provider)
        {
            lock (_data)
            {
                if (providerId != null && _providers.TryGetValue(providerId, out Provider stored))
                {
                    provider = stored;
                }
            }
        }

        public void GetPatientById(string patientId, ref Patient patient)
        {
            lock (_data)
            {
                if (patientId != null && _patients.TryGetValue(patientId, out Patient stored))
                {
                    patient = stored;
                }
            }
        }

        public void Subscribe(SubscriptionType subscription, DateTime startDate, DateTime endDate, int appointmentId)
        {
            lock (_subscriptions)
            {
                _subscriptions.Add(new Subscription { Session = OperationContext.Current.SessionId, Callback = OperationContext.Current.GetCallbackChannel<IAppointmentDataCallback>(), Type = subscription, Start = startDate, End = endDate, AppointmentId = appointmentId });
            }
        }

        public void Subscribe(AppointmentDataSubscriptions subscription, DateTime startDate, DateTime endDate, int appointmentId, string chairIds, string providerIds)
        {
            Subscribe(ToSubscriptionType(subscription), startDate, endDate, appointmentId);
        }

        public void Unsubscribe(SubscriptionType subscription)
        {
            string session = OperationContext.Current.SessionId;
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Session == session && s.Type == subscription);
            }
        }

        public void Unsubscribe(AppointmentDataSubscriptions subscription)
        {
            Unsubscribe(ToSubscriptionType(subscription));
        }

        /// <summary>
        /// Fills the appointment, or gives null when there is none with that id.
        /// </summary>
        public void GetAppointmentById(int appointmentId, ref AppointmentData appointment)
        {
            lock (_data)
            {
                appointment = _data.Appointments.FirstOrDefault(a => a.AppointmentId == appointmentId);
            }
        }

        public void GetAppointmentById(int appointmentId, ref AppointmentData appointment, string chairIds, string providerIds)
        {
            GetAppointmentById(appointmentId, ref appointment);
        }

        public void UpdateAppointment(ref AppointmentData appointment, string reason, string note, string machineName, int practiceId, string userId)
        {
            int appointmentId = appointment.AppointmentId;
            lock (_data)
            {
                int index = _data.Appointments.FindIndex(a => a.AppointmentId == appointmentId);
                if (index < 0)
                {
                    return;
                }
                _data.Appointments[index] = appointment;
                Console.WriteLine("updated appointment {0} patient {1} status {2}", appointment.AppointmentId, appointment.PatientId, appointment.ConfirmationStatus);
            }
            Notify(SubscriptionType.Update, appointment);
        }

        public void UpdateAppointment(ref AppointmentData appointment, string reason, string note, string machineName, int practiceId, string userId, string chairIds, string providerIds, string indicatorIds)
        {
            UpdateAppointment(ref appointment, reason, note, machineName, practiceId, userId);
        }

        public void CreateAppointment(ref AppointmentData appointment, string reason, string note, string machineName, int practiceId, string userId)
        {
            lock (_data)
            {
                appointment.AppointmentId = _nextAppointmentId++;
                _data.Appointments.Add(appointment);
                Console.WriteLine("created appointment {0} patient {1} start {2:yyyy-MM-dd HH:mm} status {3}", appointment.AppointmentId, appointment.PatientId, appointment.StartTime, appointment.ConfirmationStatus);
            }
            Notify(SubscriptionType.Create, appointment);
        }

        private TransactionHeader Find(int tranNum)
        {
            return _data.Transactions.FirstOrDefault(t => t.TranNum == tranNum);
        }

        private static SubscriptionType ToSubscriptionType(AppointmentDataSubscriptions subscription)
        {
            return subscription == AppointmentDataSubscriptions.CreatedItem ? SubscriptionType.Create : SubscriptionType.Update;
        }

        /// <summary>
        /// Tells each client subscribed to this kind of change, for this appointment (or any, -1) and date range.
        /// </summary>
        private void Notify(SubscriptionType type, AppointmentData appointment)
        {
            List<Subscription> targets;
            lock (_subscriptions)
            {
                targets = _subscriptions.Where(s => s.Type == type && (s.AppointmentId == -1 || s.AppointmentId == appointment.AppointmentId) && appointment.StartTime >= s.Start && appointment.StartTime <= s.End).ToList();
            }
            foreach (Subscription subscription in targets)
            {
                try
                {
                    var list = new List<AppointmentData> { appointment };
                    if (type == SubscriptionType.Create)
                    {
                        subscription.Callback.AppointmentDataCreated(list);
                    }
                    else
                    {
                        subscription.Callback.AppointmentDataUpdated(list);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("callback failed: " + ex.Message);
                    lock (_subscriptions)
                    {
                        _subscriptions.Remove(subscription);
                    }
                }
            }
        }

        /// <summary>
        /// A client's wish to hear of appointment changes.
        /// </summary>
        private sealed class Subscription
        {
            public string Session { get; set; }

            public IAppointmentDataCallback Callback { get; set; }

            public SubscriptionType Type { get; set; }

            public DateTime Start { get; set; }

            public DateTime End { get; set; }

            public int AppointmentId { get; set; }
        }
    }
}
