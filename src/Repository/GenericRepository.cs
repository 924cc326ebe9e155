/*
 * Wraps the app's calls to its remote JSON web API: institution and individual login, sign-out,
 * QR-code access scans, subscription and exam-result checks, lookup lists, secret-question
 * password recovery and password change. Each method builds its own HttpClient and serializes a
 * request model with Json.NET. It sends the request through a Polly policy that retries when a
 * WebException escapes, then deserializes the reply into a model. Shared state lives in the static
 * Settings: a successful login stores the session id and username and calls generatetoken, whose
 * AccessToken the checking and lookup methods send as a bearer header. Password recovery depends
 * on call order: the secret-question step stores the user identity and Mode, the answer step
 * replaces Mode, and the reset step sends both back.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Polly;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using BelbeVo.Models;

namespace BelbeVo.Repository
{
    /// <summary>
    /// Declares no fields, so every instance behaves the same; anything that must outlive a call is
    /// written to Settings, and the base URL is read from Models.Base.
    /// </summary>
    class GenericRepository
    {
        /// <summary>
        /// Posts the email and password to the institution login endpoint. It returns "1" on
        /// success, otherwise the server's output text. On success it first fetches a bearer token,
        /// then records the session, so later authorized calls in this class can run.
        /// </summary>
        public async Task<string> Institutionlogin(Guid clientSessionId,string email,string password)
        {
            // Each of the nested catch blocks rethrows with a bare throw, so the caller gets the
            // original exception with its stack trace unchanged.
            try
            {

                try
                {
                    loginData _apipostrequest = new loginData();
                    _apipostrequest.ClientSessionId = clientSessionId;
                    _apipostrequest.UsernameEmail = email;
                    _apipostrequest.Password = password;

                    try
                    {
                    // The path is appended with no separator, so the shared base URL must end with
                    // a slash for the endpoint to resolve.
                    string SolsatecMobileApiUrl = BelbeVo.Models.Base.SolsatecMobileApiUrl + "api/acount/institutionLogin";
                        HttpClient httpclient = new HttpClient();

                        string res = JsonConvert.SerializeObject(_apipostrequest);
                        var content = new StringContent(res, Encoding.UTF8, "application/json");

                        // Attempts 1 to 5 wait 2^n seconds: 2, 4, 8, 16 and 32, so up to six sends
                        // with about 62 seconds of waiting in all. Only a thrown WebException
                        // triggers a retry. An HTTP error status is a normal response and returns
                        // at once.
                        var retryPolicy = Policy
            .Handle<WebException>(ex => true)
            .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                        // PostAsync completes with whatever status the server sends; the status is
                        // only looked at further down, after the body has been parsed.
                        var response = await retryPolicy.ExecuteAsync(async () => await httpclient.PostAsync(SolsatecMobileApiUrl, content));

                        // The body is read whatever the status, because the server's verdict is
                        // carried in the JSON rather than in the HTTP code.
                        string result = await response.Content.ReadAsStringAsync();

                        // An empty body makes DeserializeObject return null, and the valid check
                        // below then throws NullReferenceException. A body that is not JSON throws
                        // a Json.NET reader exception instead.
                        var jObject = JsonConvert.DeserializeObject<UserQuestions>(result);
                        // The string "1" in valid is the only value this method treats as a
                        // successful login; anything else falls through to return the server's
                        // message.
                        if (jObject.valid == "1")
                        {
                            // The token is requested only when the HTTP status is also a success;
                            // with valid "1" but an error status, the session is still stored but
                            // no new AccessToken is set.
                            if (response.IsSuccessStatusCode)
                            {
                                string emailaddr = "user";
                                string pwd = "user";
                                // Awaited before Settings is updated, so by the time this method
                                // returns the token is in Settings.AccessToken. The credentials
                                // passed are the fixed values set just above, not the email and
                                // password that were checked.
                                await generatetoken(emailaddr, pwd);
                            }
                            // scanaccessByLogin and ChangePassword read this session id back from
                            // Settings, and ForgetPasswordInstitution reads Username, so both must
                            // be set before those calls.
                            Settings.clientSessionId = clientSessionId.ToString();
                            Settings.Username = email;
                            return jObject.valid;
                        }
                        else
                        {
                            return jObject.output;
                        }
                        
                    }
                    catch(Exception ex)
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    throw ;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }



        /// <summary>
        /// Ends the server session by GETting the sign-out endpoint with the session id as the last
        /// path segment. The reply is mapped to a UserQuestions result the caller can inspect by
        /// its valid field.
        /// </summary>
        public async Task<UserQuestions> signOut(Guid clientSessionId)
        {
            try
            {

                try
                {
                    try
                    {
                        string SolsatecMobileApiUrl = BelbeVo.Models.Base.SolsatecMobileApiUrl + "api/acount/signout/";
                        // Guid.ToString uses the default hyphenated 8-4-4-4-12 hex form, which
                        // becomes the final URL segment.
                        string url = SolsatecMobileApiUrl + clientSessionId;
                        HttpClient httpclient = new HttpClient();
                        var retryPolicy = Policy
          .Handle<WebException>(ex => true)
          .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                        HttpResponseMessage response = await retryPolicy.ExecuteAsync(async () => await httpclient.GetAsync(url));

                        var result = await response.Content.ReadAsStringAsync();

                        // Parsing happens before the status check, so a non-JSON error body throws
                        // here even on paths that would replace it with a fixed result below.
                        var jObject = JsonConvert.DeserializeObject<UserQuestions>(result);

                        // On a success status the server's object is returned as is in both
                        // branches; the caller reads valid to tell success from a refusal.
                        if (response.IsSuccessStatusCode)
                        {
                            if (jObject.valid == "1")
                            {
                                return jObject;
                            }
                            else
                            {
                                return jObject;
                            }
                        }
                        else
                        {
                            // A 401 or 403 is turned into valid "-2" with a re-login message,
                            // letting callers tell an expired session apart from other failures.
                            if (response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                return new UserQuestions() { valid = "-2", output = "Session Timeout, Please Re-Login" };
                            }

                            else
                            {

                                // Any other error status, for example 404 or 500, becomes valid
                                // "0" with a no-record message.
                                return new UserQuestions() { valid = "0", output = "No Record Found" };

                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    throw ;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }



        /// <summary>
        /// Same flow as Institutionlogin against the individual login endpoint. It has the same
        /// return values ("1" or the server's message) and leaves the same Settings state, so later
        /// calls need not know which kind of login happened.
        /// </summary>
        public async Task<string> Individuallogin(Guid clientSessionId, string email,
     string password)
        {
            try
            {
                try
                {
                    loginData _apipostrequest = new loginData();
                    _apipostrequest.ClientSessionId = clientSessionId;
                    _apipostrequest.UsernameEmail = email;
                    _apipostrequest.Password = password;

                    try
                    {
                      
                        string SolsatecMobileApiUrl = Models.Base.SolsatecMobileApiUrl + "api/acount/IndividualLogin";
                        HttpClient httpclient = new HttpClient();

                        string res = JsonConvert.SerializeObject(_apipostrequest);
                        var content = new StringContent(res, Encoding.UTF8, "application/json");

                        var retryPolicy = Policy
.Handle<WebException>(ex => true)
.WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                        var response = await retryPolicy.ExecuteAsync(async () => await httpclient.PostAsync(SolsatecMobileApiUrl, content));

                        string result = await response.Content.ReadAsStringAsync();

                        var jObject = JsonConvert.DeserializeObject<UserQuestions> (result);
                        if (jObject.valid == "1")
                        {
                            // As in the institution login, the token fetch depends on the HTTP
                            // status, while storing the session depends only on valid being "1".
                            if (response.IsSuccessStatusCode)
                            {
                                string emailaddr = "user";
                                string pwd = "user";
                                await generatetoken(emailaddr, pwd);
                            }
                            Settings.clientSessionId = clientSessionId.ToString();
                            Settings.Username = email;
                            return jObject.valid;
                        }
                        else
                        {
                            return jObject.output;
                        }

                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }





        /// <summary>
        /// Posts the scanned QR data, the typed PIN, the phone id and the GoOnline flag to the PIN
        /// access endpoint. No bearer header is sent, so this path works without a login.
        /// </summary>
        public async Task<ScanResultInfo> scanitem(string qrcode, string inputpin, string phoneid, bool GoOnline)
        {
            try
            {
                try
                {
                    // phoneinfo carries the request. ClientSessionId is left unset here, unlike
                    // scanaccessByLogin, because the PIN stands in for the session.
                    phoneinfo _objPhone_info = new phoneinfo();
                    _objPhone_info.Qdata = qrcode;
                    _objPhone_info.pin = inputpin;
                    _objPhone_info.id = phoneid;
                    _objPhone_info.GoOnline = GoOnline;

                    try
                    {
                        string SolsatecMobileApiUrl = Models.Base.SolsatecMobileApiUrl + "api/authorized/accessByPin";
                        HttpClient httpclient = new HttpClient();
                        string res = JsonConvert.SerializeObject(_objPhone_info);
                        var content = new StringContent(res, Encoding.UTF8, "application/json");

                        var retryPolicy = Policy
              .Handle<WebException>(ex => true)
              .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                        var response = await retryPolicy.ExecuteAsync(async () => await httpclient.PostAsync(SolsatecMobileApiUrl, content));

                        string result = await response.Content.ReadAsStringAsync();

                        // The body is parsed with no status or JSON check. An empty body yields
                        // null, and a non-JSON body throws to the caller.
                        return JsonConvert.DeserializeObject<ScanResultInfo>(result);
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Session-based counterpart of scanitem: it sends the stored session id and bearer token
        /// instead of a PIN, so a login must have completed first.
        /// </summary>
        public async Task<ScanResultInfo> scanaccessByLogin(string qrcode, string phoneid, bool goOnline)
        {
            try
            {
                phoneinfo _objPhone_info = new phoneinfo();
                _objPhone_info.Qdata = qrcode;
                _objPhone_info.ClientSessionId = Settings.clientSessionId;
                _objPhone_info.id = phoneid;
                _objPhone_info.GoOnline = goOnline;
                try
                {
                    string SolsatecMobileApiUrl = Models.Base.SolsatecMobileApiUrl + "api/authorized/accessByLogin";
                    HttpClient httpclient = new HttpClient();
                    // Settings.AccessToken comes from generatetoken; if no login has run, the
                    // header carries whatever value Settings holds, and the server decides the
                    // outcome.
                    httpclient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", Settings.AccessToken);
                    string res = JsonConvert.SerializeObject(_objPhone_info);
                    var content = new StringContent(res, Encoding.UTF8, "application/json");

                    var retryPolicy = Policy
          .Handle<WebException>(ex => true)
          .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                    var response = await retryPolicy.ExecuteAsync(async () => await httpclient.PostAsync(SolsatecMobileApiUrl, content));
                    var result = await response.Content.ReadAsStringAsync();

                    // A body that is not JSON, such as a plain-text error, is handed back in
                    // ErrorMsg instead of throwing, so callers must check ErrorMsg before reading
                    // other fields.
                    if (!Base.IsValidJson(result))
                    {
                        return new ScanResultInfo() { ErrorMsg = result };
                    }
                    return JsonConvert.DeserializeObject<ScanResultInfo>(result);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// GETs the subscription details for a session with the bearer token. It returns the parsed
        /// list on a success status and null on any other status, so callers must handle a null
        /// list.
        /// </summary>
        public async Task<List<checkSub>> checkstatus(Guid clientSessionId)
        {
            try
            {

                try
                {
                 string SolsatecMobileApiUrl = Models.Base.SolsatecMobileApiUrl + "api/checkdetails/CheckSubscription/";
                    string url = SolsatecMobileApiUrl + clientSessionId;
                    HttpClient httpclient = new HttpClient();
                    httpclient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", Settings.AccessToken);

                    var retryPolicy = Policy
      .Handle<WebException>(ex => true)
      .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                    HttpResponseMessage response = await retryPolicy.ExecuteAsync(async () => await httpclient.GetAsync(url));

                    // The body is read only on success; an error status never reaches the
                    // deserializer.
                    if (response.IsSuccessStatusCode)
                    {
                        string result = await response.Content.ReadAsStringAsync();
                        // An empty success body deserializes to null as well, so null covers both
                        // an error status and no content.
                        return JsonConvert.DeserializeObject<List<checkSub>>(result);
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }



        /// <summary>
        /// Posts the candidate number, exam year, exam type, exam name and session id to the
        /// institution result endpoint, authorized with the bearer token.
        /// </summary>
        public async Task<ResultInfo> CheckResult(string CandidateNo,int ExamYear,int ExamTypes,string ExamName,Guid ClientSessionID)
        {
            try
            {
                CheckResultInstitution _objCheckRes_info = new CheckResultInstitution();
                _objCheckRes_info.CandidateNo = CandidateNo;
                _objCheckRes_info.ExamYear = ExamYear;
                // The parameter is named ExamTypes but fills the single ExamType field of the
                // request.
                _objCheckRes_info.ExamType = ExamTypes;
                _objCheckRes_info.ExamName = ExamName;
                _objCheckRes_info.ClientSessionID = ClientSessionID;
                try
                {
                    HttpClient httpclient = new HttpClient();
                    httpclient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", Settings.AccessToken);
                    string res = JsonConvert.SerializeObject(_objCheckRes_info);
                    var content = new StringContent(res, Encoding.UTF8, "application/json");

                    var retryPolicy = Policy
          .Handle<WebException>(ex => true)
          .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                    var response = await retryPolicy.ExecuteAsync(async () => await httpclient.PostAsync(Models.Base.SolsatecMobileApiUrl + "api/checkdetails/checkResult", content));
                    var result = await response.Content.ReadAsStringAsync();


                    // Same guard as in scanaccessByLogin: non-JSON text is returned in ErrorMsg
                    // instead of raising a parse exception.
                    if (!Base.IsValidJson(result))
                    {
                        return new ResultInfo() { ErrorMsg = result };
                    }

                    return JsonConvert.DeserializeObject<ResultInfo>(result);
                }
                catch (Exception ex)
                {
                    throw ;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }



        /// <summary>
        /// Identical request and handling to CheckResult; only the endpoint differs, serving logins
        /// made through Individuallogin.
        /// </summary>
        public async Task<ResultInfo> CheckResultIndividual(string CandidateNo, int ExamYear, int ExamTypes, string ExamName, Guid ClientSessionID)
        {
            try
            {
                CheckResultInstitution _objCheckRes_info = new CheckResultInstitution();
                _objCheckRes_info.CandidateNo = CandidateNo;
                _objCheckRes_info.ExamYear = ExamYear;
                _objCheckRes_info.ExamType = ExamTypes;
                _objCheckRes_info.ExamName = ExamName;
                _objCheckRes_info.ClientSessionID = ClientSessionID;
                try
                {
                    HttpClient httpclient = new HttpClient();
                    httpclient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", Settings.AccessToken);
                    string res = JsonConvert.SerializeObject(_objCheckRes_info);
                    var content = new StringContent(res, Encoding.UTF8, "application/json");

                    var retryPolicy = Policy
          .Handle<WebException>(ex => true)
          .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                    var response = await retryPolicy.ExecuteAsync(async () => await httpclient.PostAsync(Models.Base.SolsatecMobileApiUrl + "api/checkdetails/CheckResultIndividual", content));
                    var result = await response.Content.ReadAsStringAsync();

                    if (!Base.IsValidJson(result))
                    {
                        return new ResultInfo() { ErrorMsg = result };
                    }
                    return JsonConvert.DeserializeObject<ResultInfo>(result);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Checks a result using a PIN instead of a session. It fills PIN and leaves
        /// ClientSessionID unset, posts to the direct PIN-result endpoint, and still attaches the
        /// bearer header.
        /// </summary>
        public async Task<ResultInfo> InstantVerification(string CandidateNo, int ExamYear, int ExamTypes, string ExamName, string Pin)
        {
            try
            {
                CheckResultInstitution _objCheckRes_info = new CheckResultInstitution();
                _objCheckRes_info.CandidateNo = CandidateNo;
                _objCheckRes_info.ExamYear = ExamYear;
                _objCheckRes_info.ExamType = ExamTypes;
                _objCheckRes_info.ExamName = ExamName;
                _objCheckRes_info.PIN = Pin;
                try
                {
                    HttpClient httpclient = new HttpClient();
                    httpclient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", Settings.AccessToken);
                    string res = JsonConvert.SerializeObject(_objCheckRes_info);
                    var content = new StringContent(res, Encoding.UTF8, "application/json");

                    var retryPolicy = Policy
          .Handle<WebException>(ex => true)
          .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                    var response = await retryPolicy.ExecuteAsync(async () => await httpclient.PostAsync(Models.Base.SolsatecMobileApiUrl + "api/checkdetails/CheckPINResultDirect", content));
                    var result = await response.Content.ReadAsStringAsync();

                    // Non-JSON replies come back in ErrorMsg, matching the other result checks, so
                    // one caller routine can handle all three.
                    if (!Base.IsValidJson(result))
                    {
                        return new ResultInfo() { ErrorMsg = result };
                    }
                    return JsonConvert.DeserializeObject<ResultInfo>(result);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends the current and new password with the stored session id and bearer token. The
        /// server's reply is returned without any status or valid check, so the caller interprets
        /// valid and output.
        /// </summary>
        public async Task<UserQuestions> ChangePassword(string CurrentPassword,string NewPassword)
        {
            try
            {
                changePassword _objresponsereq = new changePassword();
                // The session id comes from Settings, which one of the login methods fills, so a
                // login has to come before this call.
                _objresponsereq.ClientSessionID = Settings.clientSessionId;
                _objresponsereq.CurrentPassword = CurrentPassword;
                _objresponsereq.NewPassword = NewPassword;

                try
                {
                    HttpClient httpclient = new HttpClient();
                    httpclient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", Settings.AccessToken);
                    string res = JsonConvert.SerializeObject(_objresponsereq);
                    var content = new StringContent(res, Encoding.UTF8, "application/json");

                    var retryPolicy = Policy
          .Handle<WebException>(ex => true)
          .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                    var response = await retryPolicy.ExecuteAsync(async () => await httpclient.PostAsync(Models.Base.SolsatecMobileApiUrl + "api/acount/changepassword", content));
                    var result = await response.Content.ReadAsStringAsync();

                    // An empty body makes this null; a non-JSON body throws.
                    var jObject = JsonConvert.DeserializeObject<UserQuestions>(result);

                    return jObject;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Fetches the list of years that have results, using the bearer token, and returns it as
        /// GetBasicDetails items.
        /// </summary>
        public async Task<List<GetBasicDetails>> GetAvailableResultYear()
        {
            try
            {
               
                HttpClient httpclient = new HttpClient();
                httpclient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", Settings.AccessToken);
                string SolsatecMobileApiUrl = Models.Base.SolsatecMobileApiUrl + "api/examdetails/GetAvailableResultYear";

                var retryPolicy = Policy
         .Handle<WebException>(ex => true)
         .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                // GetStringAsync throws HttpRequestException on a non-success status. That type is
                // not a WebException, so the policy passes it straight to the caller.
                var response = await retryPolicy.ExecuteAsync(async () => await httpclient.GetStringAsync(SolsatecMobileApiUrl));

                return JsonConvert.DeserializeObject<List<GetBasicDetails>>(response);
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Same pattern as GetAvailableResultYear, reading the day list from the GetDateDays
        /// endpoint.
        /// </summary>
        public async Task<List<GetBasicDetails>> GetDateDays()
        {
            try
            {

                HttpClient httpclient = new HttpClient();
                httpclient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", Settings.AccessToken);
                string SolsatecMobileApiUrl = Models.Base.SolsatecMobileApiUrl + "api/examdetails/GetDateDays";

                var retryPolicy = Policy
         .Handle<WebException>(ex => true)
         .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                var response = await retryPolicy.ExecuteAsync(async () => await httpclient.GetStringAsync(SolsatecMobileApiUrl));

                return JsonConvert.DeserializeObject<List<GetBasicDetails>>(response);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Same pattern, reading the year list from the GetDateYear endpoint.
        /// </summary>
        public async Task<List<GetBasicDetails>> GetDateYear()
        {
            try
            {

                HttpClient httpclient = new HttpClient();
                httpclient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", Settings.AccessToken);
                string SolsatecMobileApiUrl = Models.Base.SolsatecMobileApiUrl + "api/examdetails/GetDateYear";

                var retryPolicy = Policy
         .Handle<WebException>(ex => true)
         .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                var response = await retryPolicy.ExecuteAsync(async () => await httpclient.GetStringAsync(SolsatecMobileApiUrl));

                return JsonConvert.DeserializeObject<List<GetBasicDetails>>(response);
            }
            catch (Exception ex)
            {
                throw;
            }
        }




        /// <summary>
        /// Same pattern, reading the exam types from the GetExamType endpoint; their entries pair
        /// with the ExamTypes argument of the result checks.
        /// </summary>
        public async Task<List<GetBasicDetails>> GetExamType()
        {
            try
            {

                HttpClient httpclient = new HttpClient();
                httpclient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", Settings.AccessToken);
                string SolsatecMobileApiUrl = Models.Base.SolsatecMobileApiUrl + "api/examdetails/GetExamType";

                var retryPolicy = Policy
         .Handle<WebException>(ex => true)
         .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                var response = await retryPolicy.ExecuteAsync(async () => await httpclient.GetStringAsync(SolsatecMobileApiUrl));

                return JsonConvert.DeserializeObject<List<GetBasicDetails>>(response);
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Same pattern, reading the list of available secret questions from the GetSecretQuestion
        /// endpoint.
        /// </summary>
        public async Task<List<GetBasicDetails>> GetSecretQuestion()
        {
            try
            {
                HttpClient httpclient = new HttpClient();
                httpclient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", Settings.AccessToken);
                string SolsatecMobileApiUrl = Models.Base.SolsatecMobileApiUrl + "api/examdetails/GetSecretQuestion";

                var retryPolicy = Policy
         .Handle<WebException>(ex => true)
         .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                var response = await retryPolicy.ExecuteAsync(async () => await httpclient.GetStringAsync(SolsatecMobileApiUrl));

                return JsonConvert.DeserializeObject<List<GetBasicDetails>>(response);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        


        /// <summary>
        /// First step of institution password recovery: fetches the user's secret question by
        /// username or email, with no bearer token. It records the identity and the server's Mode
        /// in Settings for the later recovery calls.
        /// </summary>
        public async Task<UserQuestions> GetUserQuestions(string usernameEmail)
        {
            try
            {
              
                HttpClient httpclient = new HttpClient();
                string SolsatecMobileApiUrl = Models.Base.SolsatecMobileApiUrl + "api/examdetails/GetSecretQuestionInstitution/" + Uri.EscapeDataString(usernameEmail);

                var retryPolicy = Policy
         .Handle<WebException>(ex => true)
         .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                var response = await retryPolicy.ExecuteAsync(async () => await httpclient.GetStringAsync(SolsatecMobileApiUrl));

                // Username is stored before the reply is checked, so it is overwritten even when
                // the server rejects the name or returns non-JSON.
                Settings.Username = usernameEmail;
                if (!Base.IsValidJson(response))
                {
                    return new UserQuestions() { ErrorMsg = response };
                }
                UserQuestions _userQues = JsonConvert.DeserializeObject<UserQuestions>(response);
                if (_userQues.valid == "1")
                {
                    // Mode is taken from output only when valid is "1";
                    // ConfirmSecretAnswerInstitution and ForgetPasswordInstitution depend on it
                    // being set here first.
                    Settings.Mode = _userQues.output;
                    return _userQues;
                }
                else
                {
                    return _userQues;
                }
               
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        
        /// <summary>
        /// Individual counterpart of GetUserQuestions. It POSTs a loginData carrying only the
        /// email, and stores Email and Mode in Settings only when valid is "1".
        /// </summary>
        public async Task<UserQuestions> GetIndividualSecretQuestion(string Email)
        {
            try
            {
                loginData _userQues = new loginData();
                _userQues.UsernameEmail = Email;

                HttpClient httpclient = new HttpClient();


                string res = JsonConvert.SerializeObject(_userQues);
                var content = new StringContent(res, Encoding.UTF8, "application/json");

                var retryPolicy = Policy
.Handle<WebException>(ex => true)
.WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                var response = await retryPolicy.ExecuteAsync(async () => await httpclient.PostAsync(Models.Base.SolsatecMobileApiUrl + "api/examdetails/GetSecretQuestionIndividual", content));
                var result = await response.Content.ReadAsStringAsync();

                // Non-JSON replies are returned in ErrorMsg and leave Settings untouched.
                if (!Base.IsValidJson(result))
                {
                    return new UserQuestions() { ErrorMsg = result };
                }

                UserQuestions _result = JsonConvert.DeserializeObject<UserQuestions>(result);
                if (_result.valid == "1")
                {
                    Settings.Email = Email;
                    Settings.Mode = _result.output;
                    
                    return _result;
                }
                else
                {
                   
                    return _result;
                }


            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Second recovery step for institutions: posts the username, question and answer. It
        /// returns "1" when the answer is accepted and the server's output message otherwise.
        /// </summary>
        public async Task<string> ConfirmSecretAnswerInstitution(string UsernameEmail, string Question,string Answer)
        {
            try
            {
                SecretAnswer _userQues = new SecretAnswer();
                _userQues.UsernameEmail = UsernameEmail;
                _userQues.Question = Question;
                _userQues.Answer = Answer;

                try
                {
                    HttpClient httpclient = new HttpClient();


                    string res = JsonConvert.SerializeObject(_userQues);
                    var content = new StringContent(res, Encoding.UTF8, "application/json");

                    var retryPolicy = Policy
.Handle<WebException>(ex => true)
.WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                    var response = await retryPolicy.ExecuteAsync(async () => await httpclient.PostAsync(Models.Base.SolsatecMobileApiUrl + "api/checkdetails/ConfirmSecretAnswerInstitution", content));
                    var result = await response.Content.ReadAsStringAsync();

                    // No JSON guard here, so a non-JSON body throws, and an empty body leads to a
                    // NullReferenceException on the valid check.
                    UserQuestions _result = JsonConvert.DeserializeObject<UserQuestions>(result);

                    if (_result.valid == "1")
                    {
                        // On success output replaces the Mode stored by GetUserQuestions, and
                        // ForgetPasswordInstitution sends this newer value.
                        Settings.Mode = _result.output;
                        return _result.valid;
                    }
                    else
                    {
                        return _result.output;
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }



        /// <summary>
        /// Individual counterpart of ConfirmSecretAnswerInstitution; it posts to the individual
        /// endpoint, with the same return values and the same Mode update.
        /// </summary>
        public async Task<string> ConfirmSecretAnswerIndividual(string Email, string Question, string Answer)
        {
            try
            {
                SecretAnswer _userQues = new SecretAnswer();
                _userQues.UsernameEmail = Email;
                _userQues.Question = Question;
                _userQues.Answer = Answer;

                try
                {
                    HttpClient httpclient = new HttpClient();


                    string res = JsonConvert.SerializeObject(_userQues);
                    var content = new StringContent(res, Encoding.UTF8, "application/json");

                    var retryPolicy = Policy
.Handle<WebException>(ex => true)
.WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                    var response = await retryPolicy.ExecuteAsync(async () => await httpclient.PostAsync(Models.Base.SolsatecMobileApiUrl + "api/checkdetails/ConfirmSecretAnswerIndividual", content));
                    var result = await response.Content.ReadAsStringAsync();

                    UserQuestions _result = JsonConvert.DeserializeObject<UserQuestions>(result);

                    if (_result.valid == "1")
                    {
                        Settings.Mode = _result.output;
                        return _result.valid;
                    }
                    else
                    {
                        return _result.output;
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }




        /// <summary>
        /// Final recovery step for institutions: posts the new password with the username and Mode
        /// kept in Settings by the two earlier steps. Calling it first sends whatever those
        /// settings hold.
        /// </summary>
        public async Task<UserQuestions> ForgetPasswordInstitution(string NewPassword)
        {
            try
            {
                ForgetPassword _userQues = new ForgetPassword();
                _userQues.UsernameEmail = Settings.Username;
                _userQues.NewPassword = NewPassword;
                
                // Mode is read here as the last answer step left it; the server's reply is the
                // only thing that sets it again below.
                _userQues.Mode = Settings.Mode;

                try
                {
                    HttpClient httpclient = new HttpClient();


                    string res = JsonConvert.SerializeObject(_userQues);
                    var content = new StringContent(res, Encoding.UTF8, "application/json");

                    var retryPolicy = Policy
.Handle<WebException>(ex => true)
.WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                    var response = await retryPolicy.ExecuteAsync(async () => await httpclient.PostAsync(Models.Base.SolsatecMobileApiUrl + "api/acount/ResetPasswordinstitution", content));
                    var result = await response.Content.ReadAsStringAsync();

                    UserQuestions _result = JsonConvert.DeserializeObject<UserQuestions>(result);
                    if (_result.valid == "1")
                    {
                        // A successful reset overwrites Mode once more with the reply's output;
                        // the whole result is returned in either case for the caller to read.
                        Settings.Mode = _result.output;
                        return _result;
                    }
                    else
                    {
                        
                        return _result;
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Individual counterpart of ForgetPasswordInstitution; it takes the identity from
        /// Settings.Email, which GetIndividualSecretQuestion set, rather than from Username.
        /// </summary>
        public async Task<UserQuestions> ForgetPasswordIndividual(string NewPassword)
        {
            try
            {
                ForgetPassword _userQues = new ForgetPassword();
                _userQues.UsernameEmail = Settings.Email;
                _userQues.NewPassword = NewPassword;

                _userQues.Mode = Settings.Mode;

                try
                {
                    HttpClient httpclient = new HttpClient();


                    string res = JsonConvert.SerializeObject(_userQues);
                    var content = new StringContent(res, Encoding.UTF8, "application/json");

                    var retryPolicy = Policy
.Handle<WebException>(ex => true)
.WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                    var response = await retryPolicy.ExecuteAsync(async () => await httpclient.PostAsync(Models.Base.SolsatecMobileApiUrl + "api/acount/ResetPasswordIndividual", content));
                    var result = await response.Content.ReadAsStringAsync();

                    UserQuestions _result = JsonConvert.DeserializeObject<UserQuestions>(result);
                    if (_result.valid == "1")
                    {
                        Settings.Mode = _result.output;
                        return _result;
                    }
                    else
                    {

                        return _result;
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Gets a bearer token from the API's token endpoint with an OAuth 2 password-grant form
        /// post, and stores it in Settings.AccessToken for every authorized call in this class.
        /// Both login methods await it on success.
        /// </summary>
        public async Task<string> generatetoken(string user, string password)
        {
            try
            {

                // These pairs are sent as application/x-www-form-urlencoded, the form the password
                // grant expects.
                var values = new List<KeyValuePair<string, string>>
       {
           new KeyValuePair<string, string>("username", user),
           new KeyValuePair<string, string>("password", user),
           new KeyValuePair<string, string>("grant_type", "password"),
       };

                // Unlike the JSON calls, this request targets the "token" path directly under the
                // base URL.
                var request = new HttpRequestMessage(HttpMethod.Post, Models.Base.SolsatecMobileApiUrl + "token");
                request.Content = new FormUrlEncodedContent(values);


                var httpClient = new HttpClient();


                var retryPolicy = Policy
.Handle<WebException>(ex => true)
.WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                // Retries follow the same WebException-only policy, with waits of 2 to 32 seconds.
                var response = await retryPolicy.ExecuteAsync(async () => await httpClient.SendAsync(request));
                string result = await response.Content.ReadAsStringAsync();

                // For a JSON object body, deserializing to dynamic gives a JObject, which the
                // assignment takes back as JObject. A body that is empty or not JSON makes this
                // line or the next one throw.
                JObject jObject = JsonConvert.DeserializeObject<dynamic>(result);

                // Value returns null when access_token is absent, for example on an error reply,
                // and that null is then stored as the token.
                string accessToken = jObject.Value<string>("access_token");
                Settings.AccessToken = accessToken;


                // The token is also returned, but the login methods ignore it and rely on Settings
                // instead.
                return accessToken;
            }
            catch (Exception ex)
            {
                throw;
            }
        }


    }
}
