// Working replacement of the SOLSATEC mobile API: the endpoints and their rules.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace SolsatecApi
{
    public class Account
    {
        public string Username { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Question { get; set; }
        public string Answer { get; set; }
        public string Subscription { get; set; }
        public string ResetCode { get; set; }
    }

    public class Candidate
    {
        public string Number { get; set; }
        public int ExamYear { get; set; }
        public int ExamType { get; set; }
        public string Name { get; set; }
        public string DateOfBirth { get; set; }
        public string Gender { get; set; }
        public string Centre { get; set; }
        public string Photo { get; set; }
        public List<Dictionary<string, string>> Subjects { get; set; }
        public List<string> Info { get; set; }
        public string Qr { get; set; }
    }

    public class Data
    {
        public Account Client { get; set; }
        public List<Account> Institutions { get; set; }
        public List<Account> Individuals { get; set; }
        public List<Dictionary<string, string>> ExamTypes { get; set; }
        public List<Dictionary<string, string>> ExamYears { get; set; }
        public List<Candidate> Candidates { get; set; }
        public List<string> Pins { get; set; }
    }

    public record Login(string ClientSessionId, string UsernameEmail, string Password);
    public record ResultRequest(string CandidateNo, int ExamYear, int ExamType, string PIN, string ClientSessionID);
    public record PhoneInfo(string Qdata, string id, string pin, string ClientSessionId, bool GoOnline);
    public record ChangePassword(string ClientSessionID, string CurrentPassword, string NewPassword);
    public record SecretAnswer(string UsernameEmail, string Question, string Answer);
    public record Reset(string UsernameEmail, string NewPassword, string Mode);

    public static class Api
    {
        const string PassportTail = " width='120' height='150' alt='Passport of candidate' />";
        const string Denied = "Authorization has been denied for this request.";
        const string Expired = "Your session has expired, please sign in again";
        const string NotCertificate = "The QR code is not a valid SOLSATEC certificate";
        const string InvalidPin = "Invalid PIN, please check the PIN and try again";

        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), options);
            var tokens = new ConcurrentDictionary<string, bool>();
            var sessions = new ConcurrentDictionary<string, (string Kind, Account Account)>();
            var pinUse = new ConcurrentDictionary<string, string>();

            Account Find(string kind, string name) => kind == "institution"
                ? data.Institutions.FirstOrDefault(a => string.Equals(a.Username, name?.Trim(), StringComparison.OrdinalIgnoreCase))
                : data.Individuals.FirstOrDefault(a => string.Equals(a.Email, name?.Trim(), StringComparison.OrdinalIgnoreCase));
            string Key(string session) => Guid.TryParse(session, out var id) ? id.ToString() : string.Empty;
            bool Authorized(HttpRequest request)
            {
                var header = request.Headers.Authorization.ToString();
                return header.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) && tokens.ContainsKey(header.Substring(7).Trim());
            }
            // The PIN must exist, and a used PIN stays bound to the first candidate it opened.
            string PinRefusal(string pin, Candidate candidate)
            {
                if (pin == null || !data.Pins.Contains(pin.Trim()))
                {
                    return InvalidPin;
                }
                return pinUse.GetOrAdd(pin.Trim(), candidate.Number) == candidate.Number ? null : "This PIN has already been used for another candidate";
            }
            Dictionary<string, object> Result(Candidate c) => new Dictionary<string, object>
            {
                ["candidateNumber"] = c.Number,
                ["SubjGrade"] = c.Subjects.Select(s => new { Subject = s["subject"], Grade = $"<b>{s["grade"]}</b>" }),
                ["PersonalInfos"] = new[] { ("Name", c.Name), ("Date of Birth", c.DateOfBirth), ("Gender", c.Gender), ("Centre", c.Centre) }
                    .Select(p => new { Key = p.Item1, Value = p.Item2 }),
                ["CandidateInfo"] = string.Join(".", c.Info),
                ["Passport"] = "<img src=" + c.Photo + PassportTail
            };
            Candidate Candidate(ResultRequest r) => data.Candidates.FirstOrDefault(c => c.Number == r.CandidateNo?.Trim() && c.ExamYear == r.ExamYear && c.ExamType == r.ExamType);
            string Missing(ResultRequest r) => $"No result found for candidate {r.CandidateNo} in that exam type and year";
            object Reply(string valid, string output) => new { valid, output };

            app.MapPost("/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                if (form["grant_type"] != "password" || form["username"] != data.Client.Username || form["password"] != data.Client.Password)
                {
                    return Results.BadRequest(new { error = "invalid_grant", error_description = "The user name or password is incorrect." });
                }
                var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()) + Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                tokens[token] = true;
                return Results.Json(new { access_token = token, token_type = "bearer", expires_in = 86399 });
            });

            foreach (var (route, kind, refusal) in new[] { ("institutionLogin", "institution", "Invalid username or password"), ("IndividualLogin", "individual", "Invalid email or password") })
            {
                app.MapPost("/api/acount/" + route, (Login login) =>
                {
                    var account = Find(kind, login.UsernameEmail);
                    if (account == null || account.Password != login.Password || Key(login.ClientSessionId) == string.Empty)
                    {
                        return Reply("0", refusal);
                    }
                    sessions[Key(login.ClientSessionId)] = (kind, account);
                    return Reply("1", "Login successful");
                });
            }

            app.MapGet("/api/acount/signout/{session}", (string session) =>
                sessions.TryRemove(Key(session), out _) ? Reply("1", "You have signed out") : Reply("0", "No session found to sign out"));

            app.MapGet("/api/examdetails/GetExamType", () => data.ExamTypes);
            app.MapGet("/api/examdetails/GetDateYear", () => data.ExamYears);

            app.MapGet("/api/checkdetails/CheckSubscription/{session}", (string session, HttpRequest request) =>
            {
                if (!Authorized(request))
                {
                    return Results.Text(Denied, statusCode: 401);
                }
                if (!sessions.TryGetValue(Key(session), out var signedIn))
                {
                    return Results.Text(Expired, statusCode: 404);
                }
                var account = signedIn.Account;
                return Results.Json(new[] { new { Sno = "1", Details = account.Username ?? account.Email, subscription = account.Subscription } });
            });

            foreach (var (route, kind) in new[] { ("checkResult", "institution"), ("CheckResultIndividual", "individual") })
            {
                app.MapPost("/api/checkdetails/" + route, (ResultRequest r, HttpRequest request) =>
                {
                    if (!Authorized(request))
                    {
                        return Results.Text(Denied, statusCode: 401);
                    }
                    if (!sessions.TryGetValue(Key(r.ClientSessionID), out var signedIn) || signedIn.Kind != kind)
                    {
                        return Results.Text(Expired);
                    }
                    var candidate = Candidate(r);
                    return candidate == null ? Results.Text(Missing(r)) : Results.Json(Result(candidate));
                });
            }

            app.MapPost("/api/checkdetails/CheckPINResultDirect", (ResultRequest r) =>
            {
                if (r.PIN == null || !data.Pins.Contains(r.PIN.Trim()))
                {
                    return Results.Text(InvalidPin);
                }
                var candidate = Candidate(r);
                if (candidate == null)
                {
                    return Results.Text(Missing(r));
                }
                var refusal = PinRefusal(r.PIN, candidate);
                return refusal != null ? Results.Text(refusal) : Results.Json(Result(candidate));
            });

            app.MapPost("/api/authorized/accessByPin", (PhoneInfo phone) =>
            {
                var candidate = data.Candidates.FirstOrDefault(c => c.Qr == phone.Qdata);
                if (candidate == null)
                {
                    return Results.Json(new { ErrorMsg = NotCertificate });
                }
                var refusal = phone.GoOnline ? PinRefusal(phone.pin, candidate) : null;
                return refusal != null ? Results.Json(new { ErrorMsg = refusal }) : Results.Json(Result(candidate));
            });

            app.MapPost("/api/authorized/accessByLogin", (PhoneInfo phone, HttpRequest request) =>
            {
                if (!Authorized(request))
                {
                    return Results.Text(Denied, statusCode: 401);
                }
                if (!sessions.ContainsKey(Key(phone.ClientSessionId)))
                {
                    return Results.Text(Expired);
                }
                var candidate = data.Candidates.FirstOrDefault(c => c.Qr == phone.Qdata);
                return candidate == null ? Results.Text(NotCertificate) : Results.Json(Result(candidate));
            });

            app.MapPost("/api/acount/changepassword", (ChangePassword change, HttpRequest request) =>
            {
                if (!Authorized(request))
                {
                    return Results.Json(Reply("0", Denied), statusCode: 401);
                }
                if (!sessions.TryGetValue(Key(change.ClientSessionID), out var signedIn))
                {
                    return Results.Json(Reply("0", Expired));
                }
                if (signedIn.Account.Password != change.CurrentPassword)
                {
                    return Results.Json(Reply("0", "Current password is incorrect"));
                }
                signedIn.Account.Password = change.NewPassword;
                return Results.Json(Reply("1", "Password changed successfully"));
            });

            object Question(string kind, string name)
            {
                var account = Find(kind, name);
                return account == null ? Reply("0", $"No account found for {name}") : Reply("1", account.Question);
            }
            app.MapGet("/api/examdetails/GetSecretQuestionInstitution/{username}", (string username) => Question("institution", username));
            app.MapPost("/api/examdetails/GetSecretQuestionIndividual", (Login login) => Question("individual", login.UsernameEmail));

            foreach (var (kind, confirm, reset) in new[] { ("institution", "ConfirmSecretAnswerInstitution", "ResetPasswordinstitution"), ("individual", "ConfirmSecretAnswerIndividual", "ResetPasswordIndividual") })
            {
                app.MapPost("/api/checkdetails/" + confirm, (SecretAnswer answer) =>
                {
                    var account = Find(kind, answer.UsernameEmail);
                    if (account == null || !string.Equals(account.Answer, answer.Answer?.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        return Reply("0", "The answer to the secret question is not correct");
                    }
                    account.ResetCode = Guid.NewGuid().ToString("N");
                    return Reply("1", account.ResetCode);
                });
                app.MapPost("/api/acount/" + reset, (Reset r) =>
                {
                    var account = Find(kind, r.UsernameEmail);
                    if (account == null || account.ResetCode == null || account.ResetCode != r.Mode || string.IsNullOrEmpty(r.NewPassword))
                    {
                        return Reply("0", "The reset code is not valid, please start again");
                    }
                    account.Password = r.NewPassword;
                    account.ResetCode = null;
                    return Reply("1", "Your password has been reset, please sign in");
                });
            }
            return app;
        }
    }
}
