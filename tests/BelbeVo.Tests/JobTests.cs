/*
 * xUnit facts that each open a fresh User, drive the app through it with Tap, Type, Pick, Scan and
 * Back, and assert on the text each step returns or on the lines gathered in Said. Tapping is done
 * by the text a control shows, with buttons written in parentheses and images as "image: " plus
 * their source. Signed-in tests go through SignIn, and result tests go through CheckResult with
 * the candidate number, exam type and year. Several tests call StopServer partway through to check
 * that the same step then shows Server Unreachable. Settings and Get let a test compare the app's
 * stored token with what the server reports.
 */
using BelbeVo.Repository;
using Xunit;

namespace BelbeVo.Tests
{
    /// <summary>
    /// One test for each job of the app, driven as a user would through the host.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Each payload is a prefix, a certificate number and a candidate number joined by colons;
        /// Ada's certificate CERT-2022-000101 belongs to candidate 4250101001, as the institution
        /// result test asserts.
        /// </summary>
        const string AdaQr = "SOLSATEC:CERT-2022-000101:4250101001";
        const string BelloQr = "SOLSATEC:CERT-2023-004417:5120204017";

        [Fact]
        public void Start_ShowsSixTilesAndSpeaksWelcome()
        {
            using var user = new User();
            foreach (var tile in new[] { "INSTITUTION ACCT.", "INDIVIDUAL ACCT.", "INSTANT VERIFICATION", "SCAN CERTIFICATE", "BUY INSTANT PIN/SUBSCRIBE", "FREQUENTLY ASKED" })
            {
                // Each tile is drawn after a bracketed single digit, and Regex.Escape keeps the
                // dots and slash in tile names such as "ACCT." and "PIN/SUBSCRIBE" literal in the
                // pattern.
                Assert.Matches(@"\[\d\] " + System.Text.RegularExpressions.Regex.Escape(tile), user.Screen);
            }
            Assert.Contains("(says: Welcome to SOLSATEC result verification)", user.Said);
        }

        [Fact]
        public void InstitutionSignIn_RefusesWrongPasswordWithServersReason_ThenOpensDashboard()
        {
            using var user = new User();
            // The refusal text is the server's own reason; after Got It closes the dialog, the
            // same reason is also spoken.
            var screen = user.SignIn("INSTITUTION ACCT.", "kingscollege", "wrong-password");
            Assert.Contains("Invalid username or password", screen);
            user.Tap("(Got It)");
            Assert.Contains("(says: Invalid username or password)", user.Said);

            // Only the password is typed again, so the sign-in form keeps the username after a
            // failed attempt.
            user.Type("Password:", "Kings2024");
            screen = user.Tap("(Log in)");
            Assert.Contains("Dashboard", screen);
            Assert.Contains("Welcome, kingscollege", screen);
        }

        [Fact]
        public void IndividualSignIn_OpensDashboardWithEmail()
        {
            using var user = new User();
            var screen = user.SignIn("INDIVIDUAL ACCT.", "tunde.bello@example.com", "Tunde!88");
            Assert.Contains("Welcome, tunde.bello@example.com", screen);
        }

        [Fact]
        public void InstitutionForgotPassword_ResetsAndSignInTakesNewPassword()
        {
            using var user = new User();
            user.Tap("INSTITUTION ACCT.");
            user.Tap("Forget Password?");
            user.Type("Enter Username:", "unilagadmissions");
            // Verifying the username brings up that account's security question, which must be
            // answered before new password fields appear.
            var screen = user.Tap("(Verify Username)");
            Assert.Contains("What is the admissions office room number?", screen);
            user.Type("Enter your Answer:", "B12");
            user.Tap("(Submit)");
            user.Type("New Password:", "Akoka#77");
            user.Type("Confirm Password:", "Akoka#77");
            // The last Submit shows the confirmation, and Okay goes back to the landing page with
            // its tiles.
            Assert.Contains("Your password has been reset, please sign in", user.Tap("(Submit)"));
            Assert.Contains("INSTITUTION ACCT.", user.Tap("(Okay)"));

            // Signing in with the new password shows that the reset reached the server; the old
            // password is not tried again.
            Assert.Contains("Welcome, unilagadmissions", user.SignIn("INSTITUTION ACCT.", "unilagadmissions", "Akoka#77"));
        }

        [Fact]
        public void IndividualForgotPassword_ResetsAndSignInTakesNewPassword()
        {
            using var user = new User();
            user.Tap("INDIVIDUAL ACCT.");
            user.Tap("Forget Password?");
            user.Type("Enter Email:", "ada.obi@example.com");
            // The individual flow keys on the email address and shows a different question from
            // the institution flow.
            Assert.Contains("What was the name of your first pet?", user.Tap("(Verify Email)"));
            user.Type("Enter your Anser:", "Bingo");
            user.Tap("(Submit)");
            user.Type("New Password:", "AdaNew22");
            user.Type("Confirm Password:", "AdaNew22");
            user.Tap("(Submit)");
            Assert.Contains("INDIVIDUAL ACCT.", user.Tap("(Okay)"));

            Assert.Contains("Welcome, ada.obi@example.com", user.SignIn("INDIVIDUAL ACCT.", "ada.obi@example.com", "AdaNew22"));
        }

        [Fact]
        public void InstitutionResultCheck_ShowsPhotoPersonalRowsGradesAndCandidateLines()
        {
            using var user = new User();
            var screen = user.SignIn("INSTITUTION ACCT.", "kingscollege", "Kings2024");
            // A picker is drawn as its label, its current value and then its options, separated by
            // bars; the placeholder text is both the current value and the first option.
            Assert.Contains("Select Exam Type: Select Exam Type | MAY/JUNE | NOV/DEC", screen);
            Assert.Contains("Select Exam Year: Select Exam Year | 2022 | 2023", screen);

            // With Ada's candidate number, exam type and year, the result page lists a photo, rows
            // of personal details, a grade table and the certificate line.
            screen = user.CheckResult("4250101001", "MAY/JUNE", "2022");
            Assert.Contains("== Result ==", screen);
            // In both result tests the photo address ends in the candidate number plus ".jpg".
            Assert.Contains("image: https://photos.solsatec.example/4250101001.jpg", screen);
            Assert.Contains("- Name ADAEZE CHIOMA OBI", screen);
            Assert.Contains("- Centre Kings College, Lagos", screen);
            Assert.Contains("| MATHEMATICS | A1 |", screen);
            Assert.Contains("| PHYSICS | B3 |", screen);
            Assert.Contains("Certificate CERT-2022-000101", screen);
        }

        [Fact]
        public void IndividualResultCheck_ShowsResultPage()
        {
            using var user = new User();
            // Ada signs in with AdaPass1 although another test resets her password, and
            // kingscollege with Kings2024 although another changes it, so these tests pass in any
            // order only if each User starts from the data as first loaded.
            user.SignIn("INDIVIDUAL ACCT.", "ada.obi@example.com", "AdaPass1");
            var screen = user.CheckResult("5120204017", "NOV/DEC", "2023");
            Assert.Contains("- Name BABATUNDE KOLA BELLO", screen);
            Assert.Contains("| ECONOMICS | C6 |", screen);
            Assert.Contains("Centre 5120204 Government College Ibadan", screen);
        }

        [Fact]
        public void DashboardQrScan_ShowsCertificateResult()
        {
            using var user = new User();
            user.SignIn("INSTITUTION ACCT.", "kingscollege", "Kings2024");
            user.Tap("image: qrcode.png");
            // One tap is enough to open the camera, as the later scans show; tapping again while
            // it is open still reports it open.
            Assert.Contains("the camera is open", user.Tap("image: qrcode.png"));
            var screen = user.Scan(BelloQr);
            Assert.Contains("CERTIFICATE RESULT", screen);
            Assert.Contains("5120204017", screen);
            Assert.Contains("| BIOLOGY | B2 |", screen);
            // The scan result replaces the camera view instead of being shown beside it.
            Assert.DoesNotContain("the camera is open", screen);
            // Back from the certificate result goes to the dashboard, where the scan can be
            // started again.
            Assert.Contains("Dashboard", user.Back());

            user.Tap("image: qrcode.png");
            user.StopServer();
            // Even this scan needs the server: with it stopped, the same QR code gives Server
            // Unreachable instead of a result.
            Assert.Contains("Server Unreachable", user.Scan(BelloQr));
        }

        [Fact]
        public void VerifyFromSolsatec_SignedIn_UsesTheToken()
        {
            using var user = new User();
            user.SignIn("INDIVIDUAL ACCT.", "ada.obi@example.com", "AdaPass1");
            user.Tap("image: qrcode.png");
            user.Scan(AdaQr);
            // Signed in, the verify button goes straight to the server result with no PIN prompt,
            // unlike the signed-out test below.
            var screen = user.Tap("(Do you want to verify from SOLSATEC?)");
            Assert.Contains("VERIFIED SERVER RESULT", screen);
            Assert.Contains("| ENGLISH LANGUAGE | B2 |", screen);

            user.Back();
            user.StopServer();
            // After Back the verify button is still on screen, and with the server stopped it
            // reports Server Unreachable.
            Assert.Contains("Server Unreachable", user.Tap("(Do you want to verify from SOLSATEC?)"));
        }

        [Fact]
        public void VerifyFromSolsatec_SignedOut_AsksForPin()
        {
            using var user = new User();
            user.Tap("SCAN CERTIFICATE");
            user.Tap("image: qrcode.png");
            user.Scan(AdaQr);
            Assert.Contains("PIN Required", user.Tap("(Do you want to verify from SOLSATEC?)"));
            // Cancel closes the PIN prompt and leaves the certificate result with its verify
            // button, so the prompt can be opened again.
            Assert.Contains("(Do you want to verify from SOLSATEC?)", user.Tap("(Cancel)"));
            user.Tap("(Do you want to verify from SOLSATEC?)");
            user.Type("Enter PIN:", "739104826351947");
            var screen = user.Tap("(Submit)");
            Assert.Contains("VERIFIED SERVER RESULT", screen);
            Assert.Contains("4250101001", screen);
        }

        [Fact]
        public void ResultPhoto_OpensPopupThenBiodataPage()
        {
            using var user = new User();
            user.Tap("SCAN CERTIFICATE");
            user.Tap("image: qrcode.png");
            user.Scan(BelloQr);
            // The first tap on the photo opens a popup, drawn above the page so the screen text
            // begins with its marker.
            var screen = user.Tap("image: https://photos.solsatec.example/5120204017.jpg");
            Assert.StartsWith("== popup ==", screen);
            Assert.Contains("BABATUNDE KOLA BELLO", screen);

            // Tapping the same photo inside the popup opens a biodata page titled with the
            // candidate's name.
            screen = user.Tap("image: https://photos.solsatec.example/5120204017.jpg");
            Assert.StartsWith("== BABATUNDE KOLA BELLO ==", screen);
            Assert.Contains("2 November 2006", screen);
            Assert.Contains("Government College, Ibadan", screen);
        }

        [Fact]
        public void SignOut_ReturnsToLandingAndEndsServerSession()
        {
            using var user = new User();
            user.SignIn("INSTITUTION ACCT.", "kingscollege", "Kings2024");
            // The session id is read before signing out so the ended session can still be asked
            // about afterwards.
            var session = Settings.clientSessionId;
            var screen = user.Tap("image: logsn");
            Assert.Contains("INSTITUTION ACCT.", screen);
            // Signing out empties the stored access token rather than leaving the old one.
            Assert.Equal("", Settings.AccessToken);
            // The server is asked directly about the old session, and a reply carrying valid "0"
            // is what this test takes as the session having ended.
            Assert.Contains("\"valid\":\"0\"", user.Get("api/acount/signout/" + session));
        }

        [Fact]
        public void MyAccount_ShowsSubscriptionAndChangesPassword()
        {
            using var user = new User();
            user.SignIn("INSTITUTION ACCT.", "kingscollege", "Kings2024");
            var screen = user.Tap("image: waecprofile");
            Assert.Contains("chip: kingscollege", screen);
            Assert.Contains("chip: Active until 31 December 2027", screen);
            // The account page shows today's date, formatted from the local clock and the current
            // culture.
            Assert.Contains(System.DateTime.Now.ToString("dddd, dd MMMM yyyy"), screen);

            user.Tap("Change Password");
            user.Type("Current Password:", "Kings2024");
            user.Type("New Password:", "Kings2025");
            user.Type("Comfirm New Password:", "Kings2025");
            // The server accepts the current password and the new one; signing in with the new
            // password is not tried here.
            Assert.Contains("Password changed successfully", user.Tap("(Submit)"));
        }

        [Fact]
        public void Faq_EachQuestionOpensItsAnswerAndClosesOthers_ContactOpensBrowser()
        {
            using var user = new User();
            user.Tap("FREQUENTLY ASKED");
            var screen = user.Tap("(How much does it cost to download?)");
            Assert.Contains("This is a free Mobile application", screen);
            screen = user.Tap("(Who do I contact if I need assistance?)");
            // Opening a second question hides the first answer, so at most one answer shows at a
            // time.
            Assert.DoesNotContain("This is a free Mobile application", screen);
            user.Tap("Contact Us");
            // Opening the contact link is reported among the Said lines, not on the screen.
            Assert.Contains("(browser opens https://www.resultcheck.example/verification/)", user.Said);
        }

        [Fact]
        public void InstantVerification_WithPin_ShowsResult()
        {
            using var user = new User();
            user.Tap("INSTANT VERIFICATION");
            user.Type("Candidate Number:", "4250101001");
            // Pick chooses an option by its text in the picker with that label.
            user.Pick("Select Exam Type:", "MAY/JUNE");
            user.Pick("Select Exam Year:", "2022");
            // This PIN field's label has no trailing colon, and Type must match it as drawn.
            user.Type("PIN", "482615937204851");
            var screen = user.Tap("(Verify Result)");
            Assert.Contains("- Name ADAEZE CHIOMA OBI", screen);
            Assert.Contains("| MATHEMATICS | A1 |", screen);
        }

        [Fact]
        public void ScanCertificate_Offline_ShowsCertificateResult()
        {
            using var user = new User();
            user.Tap("SCAN CERTIFICATE");
            user.Tap("image: qrcode.png");
            user.Tap("image: qrcode.png");
            var screen = user.Scan(AdaQr);
            Assert.Contains("CERTIFICATE RESULT", screen);
            // A result found by scanning alone carries an offer to verify it from the server.
            Assert.Contains("(Do you want to verify from SOLSATEC?)", screen);
            // Back from this result goes to the SCAN QR page, not to the landing page.
            Assert.Contains("SCAN QR", user.Back());

            user.Tap("image: qrcode.png");
            user.StopServer();
            Assert.Contains("Server Unreachable", user.Scan(AdaQr));
        }

        [Fact]
        public void ScanCertificate_OnlineWithPin_ShowsServerResult()
        {
            using var user = new User();
            user.Tap("SCAN CERTIFICATE");
            user.Tap("(Verify from SOLSATEC)");
            user.Type("Enter PIN:", "105938274619384");
            user.Tap("(Submit)");
            user.Tap("(Verify from SOLSATEC)");
            user.Type("Enter PIN:", "105938274619384");
            // Only the second PIN submission is checked to open the camera; what the first one
            // leaves on screen is not asserted.
            Assert.Contains("the camera is open", user.Tap("(Submit)"));
            var screen = user.Scan(BelloQr);
            Assert.Contains("VERIFIED SERVER RESULT", screen);
            // A result fetched after a PIN is already the server's, so no further verify offer is
            // shown.
            Assert.DoesNotContain("(Do you want to verify from SOLSATEC?)", screen);
            Assert.Contains("SCAN QR", user.Back());
        }

        [Fact]
        public void BuyPin_ShowsPurchaseSiteAndSpeaksReminder()
        {
            using var user = new User();
            var screen = user.Tap("BUY INSTANT PIN/SUBSCRIBE");
            Assert.Contains("web page: https://pins.example/verification/Verification/IndBuyPINOnline.aspx", screen);
            // The reminder is spoken as the purchase page opens, so it shows up in Said.
            Assert.Contains("(says: Please Ensure you are connected to an Active Internet to complete this process)", user.Said);
        }

        [Fact]
        public void Exit_BackOnLandingAsks_YesClosesApp()
        {
            using var user = new User();
            Assert.Contains("Do you really want to exit?", user.Back());
            user.Tap("(No)");
            // Tapping No keeps the app open and stays on the landing page, so a second Back asks
            // again.
            Assert.False(user.Phone.Closed);
            user.Back();
            user.Tap("(Yes)");
            Assert.True(user.Phone.Closed);
        }
    }
}
