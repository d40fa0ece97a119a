// Stand-in for the payment gateway the payments app reaches through TrusteeProxy: /trusteeapi/token.php,
// /trusteeapi/payment.php, /trusteeapi/complete.php and /query/, over the accounts, transactions and
// stored cards (billing ids) of vendordata.json's "gateway" part.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Security;
using System.Text;
using Newtonsoft.Json.Linq;

namespace VendorServer
{
    public class Gateway
    {
        private static readonly string[] TransactionColumns =
        {
            "cc", "exp", "transid", "trans_date", "status_name", "action_name", "amount", "auth_amount", "billingid",
            "media_name", "ref_transid", "billingid", "customfield1", "customfield2", "customfield3", "customfield4",
            "customfield5", "customfield6", "customfield7", "ticket", "credit_amount"
        };

        private static readonly string[] BillingColumns =
        {
            "billingid", "name", "cc", "exp", "media_name", "amount", "cycle", "start", "payments", "zip", "address1",
            "city", "state", "bcustomfield1", "bcustomfield2", "bcustomfield3", "bcustomfield4", "bcustomfield5",
            "bcustomfield6", "bcustomfield7", "bcustomfield8"
        };

        private static readonly string[] Actions = { "sale", "credit", "void", "store", "unstore" };

        /// <summary>
        /// A token handed out by token.php, filled by payment.php and used once by complete.php.
        /// </summary>
        private class Pending
        {
            public string CustID;
            public JObject Controller;
            public string Action;
            public NameValueCollection TokenParams;
            public NameValueCollection PaymentParams;

            public string Get(string name)
            {
                return PaymentParams?[name] ?? TokenParams[name];
            }
        }

        private readonly JObject data;
        private readonly Dictionary<string, Pending> tokens = new Dictionary<string, Pending>();
        private int lastTransID;
        private int lastBillingID;

        public Gateway(JObject gatewayData)
        {
            data = gatewayData;
            foreach (JObject t in Transactions)
            {
                lastTransID = Math.Max(lastTransID, int.Parse(((string)t["transid"]).Split('-')[1]));
            }
            foreach (JObject b in Billing)
            {
                lastBillingID = Math.Max(lastBillingID, int.Parse(((string)b["billingid"]).Substring(1)));
            }
        }

        private JArray Transactions { get { return (JArray)data["transactions"]; } }

        private JArray Billing { get { return (JArray)data["billing"]; } }

        public Reply Handle(Request req)
        {
            switch (req.Path)
            {
                case "/trusteeapi/token.php":
                    return Token(req.Form);
                case "/trusteeapi/payment.php":
                    return Payment(req.Form);
                case "/trusteeapi/complete.php":
                    return Complete(req.Form);
                case "/query/":
                case "/query":
                    return Query(req.Query);
            }
            return Reply.Text(404, "error: not found");
        }

        /// <summary>
        /// The controller that owns the account, when the password is the controller's.
        /// </summary>
        private JObject FindController(string controllerID, string custid, string password)
        {
            return ((JArray)data["controllers"]).OfType<JObject>().FirstOrDefault(c =>
                (controllerID == null || (string)c["id"] == controllerID) && (string)c["password"] == password &&
                c["accounts"].Any(a => (string)a == custid));
        }

        private Reply Token(NameValueCollection form)
        {
            JObject controller = FindController(null, form["custid"], form["password"]);
            if (controller == null)
            {
                return Reply.Text(200, "error: invalid custid or password");
            }
            if (!Actions.Contains(form["action"]))
            {
                return Reply.Text(200, "error: unsupported action " + form["action"]);
            }
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = new Pending { CustID = form["custid"], Controller = controller, Action = form["action"], TokenParams = form };
            return Reply.Text(200, token);
        }

        private Reply Payment(NameValueCollection form)
        {
            string token = form["token"] ?? "";
            Pending pending;
            string error = "";
            if (!tokens.TryGetValue(token, out pending))
            {
                error = "<error>unknown token</error>";
            }
            else
            {
                pending.PaymentParams = form;
            }
            return Reply.Text(200, "<trusteeresponse><token>" + SecurityElement.Escape(token) + "</token>" + error + "</trusteeresponse>", "text/xml");
        }

        private Reply Complete(NameValueCollection form)
        {
            List<string[]> lines = new List<string[]>();
            Pending pending;
            string token = form["token"] ?? "";
            if (!tokens.TryGetValue(token, out pending) || pending.PaymentParams == null)
            {
                lines.Add(new[] { "status", "error" });
                lines.Add(new[] { "error", "badtoken" });
                return Reply.Text(200, string.Join("\n", lines.Select(l => l[0] + "=" + l[1])));
            }
            if ((string)pending.Controller["password"] != form["password"])
            {
                lines.Add(new[] { "status", "error" });
                lines.Add(new[] { "error", "badlogin" });
            }
            else if (pending.Get("action") != pending.Action)
            {
                lines.Add(new[] { "status", "error" });
                lines.Add(new[] { "error", "actionmismatch" });
            }
            else
            {
                tokens.Remove(token);
                switch (pending.Action)
                {
                    case "sale": Sale(pending, lines); break;
                    case "credit": Credit(pending, lines); break;
                    case "void": Void(pending, lines); break;
                    case "store": Store(pending, lines); break;
                    case "unstore": Unstore(pending, lines); break;
                }
            }
            // The receipt (name=value pairs joined by '&') is signed with the controller password.
            string receipt = string.Join("&", lines.Select(l => l[0] + "=" + l[1]));
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes((string)pending.Controller["password"])))
            {
                string hash = string.Concat(hmac.ComputeHash(Encoding.ASCII.GetBytes(receipt)).Select(b => b.ToString("x2")));
                return Reply.Text(200, string.Join("\n", lines.Select(l => l[0] + "=" + l[1])) + "\nhash=" + hash);
            }
        }

        private static void BadData(List<string[]> lines, string offender)
        {
            lines.Add(new[] { "status", "baddata" });
            lines.Add(new[] { "offenders", offender });
        }

        private static void Decline(List<string[]> lines, string transid, string declineType)
        {
            if (transid != null)
            {
                lines.Add(new[] { "transid", transid });
            }
            lines.Add(new[] { "status", "decline" });
            lines.Add(new[] { "declinetype", declineType });
        }

        /// <summary>
        /// A card read from cc and exp or from swipe data; null with the offending field when it is not valid.
        /// </summary>
        private static string[] ReadCard(Pending p, out string offender)
        {
            string cc = p.Get("cc");
            string exp = p.Get("exp");
            string name = p.Get("name") ?? "";
            string track = p.Get("encryptedtrack");
            offender = null;
            if (track != null)
            {
                // Track 1 "%B<pan>^<name>^<yymm>..." or track 2 ";<pan>=<yymm>...".
                int b = track.IndexOf("%B", StringComparison.Ordinal);
                int semi = track.IndexOf(';');
                string[] parts = b >= 0 ? track.Substring(b + 2).Split('^') : null;
                if (parts != null && parts.Length >= 3 && parts[2].Length >= 4)
                {
                    cc = parts[0];
                    name = parts[1].Trim();
                    exp = parts[2].Substring(2, 2) + parts[2].Substring(0, 2);
                }
                else if (semi >= 0 && track.IndexOf('=', semi) > semi && track.Length >= track.IndexOf('=', semi) + 5)
                {
                    int eq = track.IndexOf('=', semi);
                    cc = track.Substring(semi + 1, eq - semi - 1);
                    exp = track.Substring(eq + 3, 2) + track.Substring(eq + 1, 2);
                }
                else
                {
                    offender = "encryptedtrack";
                    return null;
                }
            }
            if (!Luhn(cc))
            {
                offender = "cc";
                return null;
            }
            if (exp == null || exp.Length != 4 || !exp.All(char.IsDigit) || int.Parse(exp.Substring(0, 2)) < 1 || int.Parse(exp.Substring(0, 2)) > 12)
            {
                offender = "exp";
                return null;
            }
            return new[] { Mask(cc), exp, MediaName(cc), name };
        }

        private static bool Luhn(string cc)
        {
            if (cc == null || cc.Length < 12 || cc.Length > 19 || !cc.All(char.IsDigit))
            {
                return false;
            }
            int sum = 0;
            for (int i = 0; i < cc.Length; i++)
            {
                int d = cc[cc.Length - 1 - i] - '0';
                if (i % 2 == 1)
                {
                    d = d * 2 > 9 ? d * 2 - 9 : d * 2;
                }
                sum += d;
            }
            return sum % 10 == 0;
        }

        private static bool Expired(string exp)
        {
            DateTime firstOfNextMonth = new DateTime(2000 + int.Parse(exp.Substring(2, 2)), int.Parse(exp.Substring(0, 2)), 1).AddMonths(1);
            return firstOfNextMonth <= DateTime.Today;
        }

        private static string Mask(string number)
        {
            return new string('*', number.Length - 4) + number.Substring(number.Length - 4);
        }

        private static string MediaName(string cc)
        {
            switch (cc[0])
            {
                case '3': return "amex";
                case '4': return "visa";
                case '5': return "mc";
                case '6': return "disc";
            }
            return "cc";
        }

        private static bool RoutingValid(string routing)
        {
            if (routing == null || routing.Length != 9 || !routing.All(char.IsDigit))
            {
                return false;
            }
            int[] d = routing.Select(c => c - '0').ToArray();
            return (3 * (d[0] + d[3] + d[6]) + 7 * (d[1] + d[4] + d[7]) + d[2] + d[5] + d[8]) % 10 == 0;
        }

        private static decimal? Amount(string text)
        {
            decimal amount;
            if (text != null && decimal.TryParse(text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out amount) && amount > 0)
            {
                return amount;
            }
            return null;
        }

        private static string Money(decimal amount)
        {
            return amount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private JObject FindTransaction(Pending p)
        {
            return Transactions.OfType<JObject>().FirstOrDefault(t => (string)t["transid"] == p.Get("transid") && (string)t["custid"] == p.CustID);
        }

        /// <summary>
        /// Records a transaction with the ticket and custom fields sent, and returns it.
        /// </summary>
        private JObject Record(Pending p, string action, string status, decimal amount, decimal authAmount, string cc, string exp, string media)
        {
            lastTransID++;
            JObject t = new JObject
            {
                ["transid"] = "025-" + lastTransID.ToString("D7"),
                ["custid"] = p.CustID,
                ["trans_date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                ["action_name"] = action,
                ["status_name"] = status,
                ["amount"] = Money(amount),
                ["auth_amount"] = Money(authAmount),
                ["credit_amount"] = "0.00",
                ["cc"] = cc,
                ["exp"] = exp,
                ["media_name"] = media,
                ["billingid"] = p.Get("billingid") ?? "",
                ["ref_transid"] = "",
                ["ticket"] = p.Get("ticket") ?? ""
            };
            for (int i = 1; i <= 7; i++)
            {
                t["customfield" + i] = p.Get("customfield" + i) ?? "";
            }
            Transactions.Add(t);
            return t;
        }

        private void Sale(Pending p, List<string[]> lines)
        {
            decimal? amount = Amount(p.Get("amount"));
            if (amount == null)
            {
                BadData(lines, "amount");
                return;
            }
            string cc, exp, media;
            string offender = null;
            if (!string.IsNullOrEmpty(p.Get("billingid")))
            {
                JObject card = Billing.OfType<JObject>().FirstOrDefault(b => (string)b["billingid"] == p.Get("billingid") && (string)b["custid"] == p.CustID);
                if (card == null)
                {
                    BadData(lines, "billingid");
                    return;
                }
                cc = (string)card["cc"];
                exp = (string)card["exp"];
                media = (string)card["media_name"];
            }
            else if (p.Get("media") == "ach")
            {
                string account = p.Get("account") ?? "";
                if (!RoutingValid(p.Get("routing")))
                {
                    BadData(lines, "routing");
                    return;
                }
                if (account.Length < 4 || account.Length > 17 || !account.All(char.IsDigit))
                {
                    BadData(lines, "account");
                    return;
                }
                cc = Mask(account);
                exp = "";
                media = "ach";
            }
            else
            {
                string[] card = ReadCard(p, out offender);
                if (card == null)
                {
                    BadData(lines, offender);
                    return;
                }
                cc = card[0];
                exp = card[1];
                media = card[2];
            }

            if (media != "ach" && Expired(exp))
            {
                JObject declined = Record(p, "sale", "decline", amount.Value, 0, cc, exp, media);
                Decline(lines, (string)declined["transid"], "expiredcard");
                return;
            }
            JObject t = Record(p, "sale", "approved", amount.Value, amount.Value, cc, exp, media);
            lines.Add(new[] { "transid", (string)t["transid"] });
            lines.Add(new[] { "status", "approved" });
            if (p.Get("encryptedtrack") != null)
            {
                lines.Add(new[] { "cc", cc });
            }
        }

        private void Credit(Pending p, List<string[]> lines)
        {
            decimal? amount = Amount(p.Get("amount"));
            JObject original = FindTransaction(p);
            if (original == null || (string)original["action_name"] != "sale")
            {
                BadData(lines, "transid");
                return;
            }
            if (amount == null)
            {
                BadData(lines, "amount");
                return;
            }
            decimal left = decimal.Parse((string)original["auth_amount"], CultureInfo.InvariantCulture) - decimal.Parse((string)original["credit_amount"], CultureInfo.InvariantCulture);
            if ((string)original["status_name"] != "approved" || amount.Value > left)
            {
                Decline(lines, null, (string)original["status_name"] != "approved" ? "notapproved" : "exceedsremaining");
                return;
            }
            original["credit_amount"] = Money(decimal.Parse((string)original["credit_amount"], CultureInfo.InvariantCulture) + amount.Value);
            JObject t = Record(p, "credit", "approved", amount.Value, amount.Value, (string)original["cc"], (string)original["exp"], (string)original["media_name"]);
            t["ref_transid"] = original["transid"];
            t["billingid"] = original["billingid"];
            lines.Add(new[] { "transid", (string)t["transid"] });
            lines.Add(new[] { "status", "approved" });
        }

        private void Void(Pending p, List<string[]> lines)
        {
            JObject original = FindTransaction(p);
            if (original == null || ((string)original["action_name"] != "sale" && (string)original["action_name"] != "credit"))
            {
                BadData(lines, "transid");
                return;
            }
            if ((string)original["status_name"] != "approved" || (string)original["credit_amount"] != "0.00")
            {
                Decline(lines, null, "notvoidable");
                return;
            }
            original["status_name"] = "voided";
            decimal amount = decimal.Parse((string)original["amount"], CultureInfo.InvariantCulture);
            JObject t = Record(p, "void", "approved", amount, amount, (string)original["cc"], (string)original["exp"], (string)original["media_name"]);
            t["ref_transid"] = original["transid"];
            t["billingid"] = original["billingid"];
            lines.Add(new[] { "transid", (string)t["transid"] });
            lines.Add(new[] { "status", "approved" });
        }

        private void Store(Pending p, List<string[]> lines)
        {
            string offender;
            string[] card = ReadCard(p, out offender);
            if (card == null)
            {
                BadData(lines, offender);
                return;
            }
            if (Expired(card[1]))
            {
                Decline(lines, null, "expiredcard");
                return;
            }
            lastBillingID++;
            JObject b = new JObject { ["billingid"] = "B" + lastBillingID.ToString("D5"), ["custid"] = p.CustID };
            foreach (string column in BillingColumns.Skip(1))
            {
                b[column] = p.Get(column) ?? "";
            }
            b["cc"] = card[0];
            b["exp"] = card[1];
            b["media_name"] = card[2];
            b["name"] = card[3];
            Billing.Add(b);
            lines.Add(new[] { "billingid", (string)b["billingid"] });
            lines.Add(new[] { "status", "approved" });
        }

        private void Unstore(Pending p, List<string[]> lines)
        {
            JObject card = Billing.OfType<JObject>().FirstOrDefault(b => (string)b["billingid"] == p.Get("billingid") && (string)b["custid"] == p.CustID);
            if (card == null)
            {
                BadData(lines, "billingid");
                return;
            }
            card.Remove();
            lines.Add(new[] { "billingid", (string)card["billingid"] });
            lines.Add(new[] { "status", "approved" });
        }

        private static DateTime? QueryDate(string text)
        {
            DateTime date;
            if (text != null && DateTime.TryParseExact(text, "MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            return null;
        }

        /// <summary>
        /// Answers querytype=transaction and querytype=billingid as CSV for "controllerid,custid".
        /// </summary>
        private Reply Query(NameValueCollection q)
        {
            string[] ids = (q["custid"] ?? "").Split(',');
            if (ids.Length != 2 || FindController(ids[0], ids[1], q["password"]) == null)
            {
                return Reply.Text(200, "error: invalid custid or password");
            }
            if (q["format"] != "csv")
            {
                return Reply.Text(200, "error: unsupported format");
            }
            string custid = ids[1];
            IEnumerable<JObject> rows;
            string[] columns;
            if (q["querytype"] == "transaction")
            {
                DateTime? begin = QueryDate(q["begindate"]);
                DateTime? end = QueryDate(q["enddate"]);
                columns = TransactionColumns;
                rows = Transactions.OfType<JObject>().Where(t => (string)t["custid"] == custid
                    && (begin == null || DateTime.Parse((string)t["trans_date"], CultureInfo.InvariantCulture) >= begin)
                    && (end == null || DateTime.Parse((string)t["trans_date"], CultureInfo.InvariantCulture) <= end)
                    && (q["ticket"] == null || (string)t["ticket"] == q["ticket"])
                    && (q["transid"] == null || (string)t["transid"] == q["transid"]));
            }
            else if (q["querytype"] == "billingid")
            {
                string field = "bcustomfield" + q["fieldid"];
                columns = BillingColumns;
                rows = Billing.OfType<JObject>().Where(b => (string)b["custid"] == custid
                    && (q["fieldvalue"] == null || (string)b[field] == q["fieldvalue"])
                    && (q["billingid"] == null || (string)b["billingid"] == q["billingid"]));
            }
            else
            {
                return Reply.Text(200, "error: unsupported querytype");
            }

            StringBuilder csv = new StringBuilder(string.Join(",", columns) + "\n");
            foreach (JObject row in rows)
            {
                csv.Append(string.Join(",", columns.Select(c => Csv((string)row[c] ?? "")))).Append("\n");
            }
            return Reply.Text(200, csv.ToString(), "text/csv");
        }

        private static string Csv(string value)
        {
            return value.IndexOfAny(new[] { ',', '"', '\n' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }
    }
}
