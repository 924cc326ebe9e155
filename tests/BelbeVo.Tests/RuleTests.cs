/*
 * The tests drive a User helper through the app's screens by tapping labels, typing into fields,
 * picking options and scanning codes, and they check the screen text each action returns. They
 * also build model objects directly to check how their properties parse markup and text. Each test
 * makes its own User in a using declaration, so it is disposed when the test ends. Order matters:
 * a message is closed with "(Got It)" before the form is used again, and some server refusals
 * depend on what an earlier step in the same test already did.
 */
using BelbeVo.Models;
using Xunit;

namespace BelbeVo.Tests
{
    /// <summary>
    /// The rules the jobs rest on: the models' parsing, the refusals that come back from the
    /// server, and the forms' own checks.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// The rest of an img tag. Each src value before it has no quotes, and the assertions
        /// expect the URL to end at the space before width.
        /// </summary>
        const string Tail = " width='120' height='150' alt='Passport of candidate' />";

        [Fact]
        public void GradeAndPhoto_AreCutFromTheirMarkup()
        {
            // GradePass must be the text between the bold tags.
            Assert.Equal("A1", new SubjectGrade { Grade = "<b>A1</b>" }.GradePass);
            Assert.Equal("https://p.example/1.jpg", new ResultInfo { Passport = "<img src=https://p.example/1.jpg" + Tail }.fullImageUrl);
            // ScanResultInfo must parse the same markup the same way as ResultInfo.
            Assert.Equal("https://p.example/2.jpg", new ScanResultInfo { Passport = "<img src=https://p.example/2.jpg" + Tail }.fullImageUrl);
        }

        /// <summary>
        /// Lines are split on dots. Empty input gives one empty line. Input with no dot still gives
        /// two lines, the second one empty. "A.B.C.D" gives four lines.
        /// </summary>
        [Theory]
        [InlineData("", new[] { "" })]
        [InlineData("Line one.Line two", new[] { "Line one", "Line two" })]
        [InlineData("One line only", new[] { "One line only", "" })]
        [InlineData("A.B.C.D", new[] { "A", "B", "C", "D" })]
        public void CandidateInfo_SplitsIntoLines(string info, string[] lines)
        {
            Assert.Equal(lines, new ResultInfo { CandidateInfo = info }.FullCandidateInformation);
        }

        /// <summary>
        /// Spaces around an array still count as JSON. Braces around unquoted words do not.
        /// </summary>
        [Theory]
        [InlineData("{\"valid\":\"1\"}", true)]
        [InlineData(" [1, 2] ", true)]
        [InlineData("No result found", false)]
        [InlineData("{not json}", false)]
        public void IsValidJson_TellsJsonFromPlainText(string text, bool valid)
        {
            Assert.Equal(valid, Base.IsValidJson(text));
        }

        [Fact]
        public void SignInForm_RejectsEmptyFields()
        {
            using var user = new User();
            // The sign-in form is only reached from this account choice.
            user.Tap("INSTITUTION ACCT.");
            Assert.Contains("Username Cannot be empty", user.Tap("(Log in)"));
            // Closes the message so the next field can be filled in.
            user.Tap("(Got It)");
            user.Type("Username:", "kingscollege");
            Assert.Contains("Password Cannot be empty", user.Tap("(Log in)"));
        }

        [Fact]
        public void DashboardForm_RejectsShortNumberAndUnchosenType_AndShowsServersRefusal()
        {
            using var user = new User();
            user.SignIn("INSTITUTION ACCT.", "kingscollege", "Kings2024");
            // "42501" has five digits, below the ten required.
            Assert.Contains("Candidate Number Cannot be less than 10 digits", user.CheckResult("42501", "MAY/JUNE", "2022"));
            user.Tap("(Got It)");
            // The placeholder option counts as no exam type chosen.
            Assert.Contains("Exam Type Cannot be empty", user.CheckResult("4250101001", "Select Exam Type", "2022"));
            user.Tap("(Got It)");
            // This input passes every form check, so the refusal comes from the server and names
            // the candidate.
            var screen = user.CheckResult("4250101001", "NOV/DEC", "2022");
            Assert.Contains("Sorry", screen);
            Assert.Contains("No result found for candidate 4250101001", screen);
        }

        [Fact]
        public void InstantVerificationForm_RejectsShortPin_AndServerRefusesPinUsedForAnother()
        {
            using var user = new User();
            user.Tap("INSTANT VERIFICATION");
            user.Type("Candidate Number:", "425010100");
            user.Pick("Select Exam Type:", "MAY/JUNE");
            user.Pick("Select Exam Year:", "2022");
            user.Type("PIN", "482615937204851");
            // The candidate number here has nine digits.
            Assert.Contains("Candidate Number Cannot be less than 10 digits", user.Tap("(Verify Result)"));
            user.Tap("(Got It)");
            user.Type("Candidate Number:", "42501010011");
            // Eleven digits are refused as well, so exactly ten are needed.
            Assert.Contains("Candidate Number Cannot be greater than 10 digits", user.Tap("(Verify Result)"));
            user.Tap("(Got It)");
            user.Type("Candidate Number:", "4250101001");
            user.Type("PIN", "48261593720");
            // An eleven-digit PIN is below the fifteen required.
            Assert.Contains("PIN Cannot be less than 15 digits", user.Tap("(Verify Result)"));
            user.Tap("(Got It)");
            user.Type("PIN", "482615937204851");
            // This verification succeeds and ties the PIN to candidate 4250101001. Back then
            // returns to the form with the PIN still entered.
            user.Tap("(Verify Result)");
            user.Back();

            user.Type("Candidate Number:", "5120204017");
            user.Pick("Select Exam Type:", "NOV/DEC");
            user.Pick("Select Exam Year:", "2023");
            // The same PIN with a different candidate, type and year is refused by the server.
            Assert.Contains("This PIN has already been used for another candidate", user.Tap("(Verify Result)"));
        }

        [Fact]
        public void ForgotPassword_RefusesUnknownNameWrongAnswerAndDifferentPasswords()
        {
            using var user = new User();
            user.Tap("INSTITUTION ACCT.");
            user.Tap("Forget Password?");
            Assert.Contains("Username Cannot be empty", user.Tap("(Verify Username)"));
            user.Tap("(Got It)");
            user.Type("Enter Username:", "nobody");
            Assert.Contains("No account found for nobody", user.Tap("(Verify Username)"));
            user.Tap("(Got It)");
            user.Type("Enter Username:", "kingscollege");
            user.Tap("(Verify Username)");
            user.Type("Enter your Answer:", "Somebody");
            Assert.Contains("The answer to the secret question is not correct", user.Tap("(Submit)"));
            user.Tap("(Got It)");
            // After a wrong answer, the username is verified again to get the question back.
            user.Tap("(Verify Username)");
            user.Type("Enter your Answer:", "adeyemi");
            user.Tap("(Submit)");
            user.Type("New Password:", "Kings2030");
            user.Type("Confirm Password:", "Kings2031");
            Assert.Contains("New Password and Confirm Password does'nt Match", user.Tap("(Submit)"));
            user.Tap("(Got It)");
            user.Type("Confirm Password:", "Kings2030");
            // With the server stopped, a form that passes its own checks ends in the unreachable
            // message instead of a refusal.
            user.StopServer();
            Assert.Contains("Server Unreachable", user.Tap("(Submit)"));
        }

        [Fact]
        public void ChangePasswordForm_RejectsDifferentPasswords_AndServerRefusesWrongCurrent()
        {
            using var user = new User();
            user.SignIn("INDIVIDUAL ACCT.", "ada.obi@example.com", "AdaPass1");
            user.Tap("image: waecprofile");
            user.Tap("Change Password");
            user.Type("Current Password:", "AdaPass1");
            user.Type("New Password:", "AdaPass2");
            // The label is spelled as the screen shows it.
            user.Type("Comfirm New Password:", "AdaPass3");
            Assert.Contains("New Password and Confirm Password doesn't match", user.Tap("(Submit)"));
            user.Tap("(Got It)");
            user.Type("Current Password:", "NotMine1");
            // Confirm now matches the new password, so the only error left is the server's check
            // of the current password.
            user.Type("Comfirm New Password:", "AdaPass2");
            Assert.Contains("Current password is incorrect", user.Tap("(Submit)"));
        }

        [Fact]
        public void Scans_RefuseAnythingButACertificate_AndAShortPin()
        {
            using var user = new User();
            user.Tap("SCAN CERTIFICATE");
            user.Tap("image: qrcode.png");
            // A QR payload that is not a certificate is refused before any PIN is asked for.
            Assert.Contains("The QR code is not a valid SOLSATEC certificate", user.Scan("https://shop.example/item/42"));
            user.Tap("(Got It)");
            user.Tap("image: qrcode.png");
            // A payload of this form leads on to the verify prompt.
            user.Scan("SOLSATEC:CERT-2022-000101:4250101001");
            user.Tap("(Do you want to verify from SOLSATEC?)");
            // Seven digits fall short of the fifteen-digit PIN.
            user.Type("Enter PIN:", "7391048");
            Assert.Contains("PIN Cannot be less than 15 digits", user.Tap("(Submit)"));
        }
    }
}
