// Stand-in for the vendor API (/v2/: sign-in key, payment plans, copays, payment requests) and the
// mobile API (/api/v3/: user sign-in, patient lookup, invites) that the payments app reaches through
// QuametecAPIHandler, over vendordata.json's "api" and "mobile" parts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VendorServer
{
    public class VendorApi
    {
        private const int KeyLifeSeconds = 3600;

        private readonly JObject api;
        private readonly JObject mobile;

        private int lastTaskID;
        private int lastRequestID;

        public VendorApi(JObject apiData, JObject mobileData)
        {
            api = apiData;
            mobile = mobileData;
            foreach (JObject plan in Array(api, "plans"))
            {
                lastTaskID = Math.Max(lastTaskID, int.Parse(((string)plan["ScheduledTaskID"]).Substring(2)));
            }
        }

        private static JArray Array(JObject part, string name)
        {
            if (part[name] == null)
            {
                part[name] = new JArray();
            }
            return (JArray)part[name];
        }

        private static Reply Error(int status, string message)
        {
            return Reply.Json(status, new JObject { ["error"] = message });
        }

        /// <summary>
        /// A request key: office id, expiry (unix seconds) and their HMAC under the office's secret key,
        /// so that keys stay valid while the office and its secret do, across restarts too.
        /// </summary>
        private static string SignKey(JObject office, long expiry)
        {
            string text = (string)office["office_id"] + "." + expiry;
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes((string)office["secret_key"])))
            {
                return text + "." + string.Concat(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// The office of a request key that is signed and has not expired, or null.
        /// </summary>
        private string Office(string key)
        {
            string[] parts = (key ?? "").Split('.');
            long expiry;
            JObject office = Array(api, "offices").OfType<JObject>().FirstOrDefault(o => (string)o["office_id"] == parts[0]);
            if (parts.Length == 3 && office != null && long.TryParse(parts[1], out expiry)
                && expiry > DateTimeOffset.UtcNow.ToUnixTimeSeconds() && SignKey(office, expiry) == key)
            {
                return parts[0];
            }
            return null;
        }

        private static JObject BodyObject(Request req)
        {
            try
            {
                return JsonConvert.DeserializeObject<JToken>(req.Body ?? "") as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static bool Same(JToken value, string text)
        {
            return string.IsNullOrEmpty(text) || (string)value == text;
        }

        public Reply Handle(Request req)
        {
            string route = req.Method + " " + req.Path;
            switch (route)
            {
                case "GET /v2/start":
                    return Start(req);
                case "GET /v2/worldpay/scheduled_tasks":
                    return ListPlans(req);
                case "DELETE /v2/worldpay/scheduled_tasks":
                    return DeletePlan(req);
                case "GET /v2/worldpay/patient_copay":
                    return CoPay(req);
                case "POST /v2/worldpay/credit_card_sale":
                    return AddPlan(req);
                case "POST /v2/payment/request_payment":
                    return RequestPayment(req);
                case "POST /api/v3/users/signin":
                    return SignIn(req);
                case "GET /api/v3/users/patients":
                    return Patients(req);
                case "POST /api/v3/invite_patient_pay":
                    return Invite(req);
                case "POST /api/v3/email/schedule_api_invite":
                    return InviteAll(req);
            }
            return Error(404, "not found: " + route);
        }

        private Reply Start(Request req)
        {
            JObject office = Array(api, "offices").OfType<JObject>().FirstOrDefault(o =>
                (string)o["office_id"] == req.Query["office_id"] && (string)o["secret_key"] == req.Query["secret_key"]);
            if (office == null)
            {
                return Error(401, "invalid office_id or secret_key");
            }
            string key = SignKey(office, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + KeyLifeSeconds);
            return Reply.Json(200, new JArray(new JObject { ["request_key"] = key, ["expires_in"] = KeyLifeSeconds.ToString() }));
        }

        private Reply ListPlans(Request req)
        {
            string office = Office(req.Query["request_key"]);
            if (office == null)
            {
                return Error(401, "invalid request_key");
            }
            return Reply.Json(200, new JArray(Array(api, "plans").OfType<JObject>().Where(p => (string)p["office_id"] == office
                && Same(p["practice_id"], req.Query["practice_id"]) && Same(p["patient_id"], req.Query["patient_id"])
                && Same(p["guarantor_id"], req.Query["guarantor_id"]))));
        }

        private Reply DeletePlan(Request req)
        {
            string office = Office(req.Query["request_key"]);
            if (office == null)
            {
                return Error(401, "invalid request_key");
            }
            JObject plan = Array(api, "plans").OfType<JObject>().FirstOrDefault(p => (string)p["office_id"] == office
                && (string)p["ScheduledTaskID"] == req.Query["ScheduledTaskID"]);
            if (plan == null)
            {
                return Error(404, "no scheduled task " + req.Query["ScheduledTaskID"]);
            }
            plan.Remove();
            return Reply.Json(200, new JObject { ["deleted"] = plan["ScheduledTaskID"] });
        }

        private Reply AddPlan(Request req)
        {
            JObject plan = BodyObject(req);
            string office = Office((string)plan?["request_key"] ?? req.Headers["x-auth-token"]);
            if (office == null)
            {
                return Error(401, "invalid request_key");
            }
            if (string.IsNullOrEmpty((string)plan["patient_id"]))
            {
                return Error(400, "patient_id is required");
            }
            plan.Remove("request_key");
            lastTaskID++;
            plan["ScheduledTaskID"] = "ST" + lastTaskID.ToString("D5");
            plan["office_id"] = office;
            Array(api, "plans").Add(plan);
            return Reply.Json(200, plan);
        }

        private Reply CoPay(Request req)
        {
            if (Office(req.Query["request_key"]) == null)
            {
                return Error(401, "invalid request_key");
            }
            string date = req.Query["date"] ?? DateTime.Today.ToString("yyyy-MM-dd");
            JArray items = new JArray(Array(api, "copays").OfType<JObject>().Where(c => (string)c["patient_id"] == req.Query["patient_id"]
                && (string)c["practice_id"] == req.Query["practice_id"] && ((string)c["date"] == null || (string)c["date"] == date)));
            JArray result = new JArray();
            if (items.Count > 0)
            {
                result.Add(new JObject { ["date"] = date, ["items"] = items });
            }
            return Reply.Json(200, result);
        }

        private Reply RequestPayment(Request req)
        {
            JObject payment = BodyObject(req);
            if (Office((string)payment?["request_key"] ?? req.Headers["x-auth-token"]) == null)
            {
                return Error(401, "invalid request_key");
            }
            decimal amount;
            if (!decimal.TryParse((string)payment["transaction_amount"], NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || amount <= 0
                || string.IsNullOrEmpty((string)payment["patient_id"]))
            {
                return Error(400, "transaction_amount and patient_id are required");
            }
            payment.Remove("request_key");
            lastRequestID++;
            payment["id"] = "PR" + lastRequestID.ToString("D5");
            Array(api, "payment_requests").Add(payment);
            return Reply.Json(201, new JObject { ["id"] = payment["id"] });
        }

        private Reply SignIn(Request req)
        {
            JObject body = BodyObject(req);
            JObject user = Array(mobile, "users").OfType<JObject>().FirstOrDefault(u =>
                body != null && (string)u["email"] == (string)body["un"] && (string)u["password"] == (string)body["pw"]);
            if (user == null)
            {
                return Error(401, "invalid user name or password");
            }
            return Reply.Json(200, new JObject { ["response"] = new JObject { ["account_id"] = user["account_id"] } });
        }

        private Reply Patients(Request req)
        {
            if (Office(req.Headers["x-auth-token"]) == null)
            {
                return Error(401, "invalid x-auth-token");
            }
            int offset, limit;
            int.TryParse(req.Query["offset"], out offset);
            if (!int.TryParse(req.Query["limit"], out limit))
            {
                limit = 10;
            }
            JArray found = new JArray();
            foreach (JObject p in Array(mobile, "patients").OfType<JObject>().Where(p => Same(p["patient_id"], req.Query["patient_id"])
                && Same(p["cust_id"], req.Query["cust_id"])).Skip(offset).Take(limit))
            {
                JObject item = (JObject)p.DeepClone();
                item["found"] = (bool?)p["accepted"] == true;
                item.Remove("accepted");
                found.Add(item);
            }
            return Reply.Json(200, new JObject { ["response"] = found });
        }

        private Reply Invite(Request req)
        {
            if (Office(req.Headers["x-auth-token"]) == null)
            {
                return Error(401, "invalid x-auth-token");
            }
            JObject invite = BodyObject(req);
            JObject from = invite?["from_attributes"] as JObject;
            JArray to = invite?["to_attributes"] as JArray;
            if (from == null || !Array(mobile, "users").Any(u => (string)u["account_id"] == (string)from["account_id"]))
            {
                return Error(400, "from_attributes.account_id is not a known account");
            }
            if (to == null || to.Count == 0 || to.Any(t => string.IsNullOrEmpty((string)t["email"]) && string.IsNullOrEmpty((string)t["cell"])))
            {
                return Error(400, "each invitee needs an email or a cell number");
            }
            JArray patients = Array(mobile, "patients");
            foreach (JObject t in to)
            {
                JObject p = patients.OfType<JObject>().FirstOrDefault(x => (string)x["patient_id"] == (string)t["patient_id"] && (string)x["cust_id"] == (string)from["cust_id"]);
                if (p == null)
                {
                    p = new JObject { ["patient_id"] = t["patient_id"], ["cust_id"] = from["cust_id"], ["accepted"] = false };
                    patients.Add(p);
                }
                p["first_name"] = t["patient_first_name"];
                p["last_name"] = t["patient_last_name"];
                p["email"] = t["email"];
                p["cell"] = t["cell"];
            }
            Array(mobile, "invites").Add(invite);
            return Reply.Json(200, new JObject { ["response"] = new JObject { ["invited"] = to.Count } });
        }

        private Reply InviteAll(Request req)
        {
            if (Office(req.Headers["x-auth-token"]) == null)
            {
                return Error(401, "invalid x-auth-token");
            }
            JObject invite = BodyObject(req);
            if (invite == null || string.IsNullOrEmpty((string)invite["cust_id"]))
            {
                return Error(400, "cust_id is required");
            }
            invite["scheduled"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            Array(mobile, "invite_all").Add(invite);
            return Reply.Json(200, new JObject { ["response"] = new JObject { ["scheduled"] = Array(mobile, "invite_all").Count } });
        }
    }
}
